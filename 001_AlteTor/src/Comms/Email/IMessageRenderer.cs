/*
 * Declares the COM contract for an object that delivers a StandardMessage, along with the
 * connection, user, password and session values it carries.
 */
using System;
using System.Runtime.InteropServices;

using AlteTor.Comms;

namespace AlteTor.Comms.Email
{
    [ComVisible(true)]
    [GuidAttribute("25FFF44B-4F85-4201-9D59-A3EE2EC730CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMessageRenderer
    {
        void RenderMessage(StandardMessage msg);

    String ConnectionID { get; set; }

        String User { get; set; }

        String Password { get; set; }

         String SessionID { get; set; }

  }
}
