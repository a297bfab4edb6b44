/*
 * Declares a dual COM interface that displays one standard message received from a server and
 * returns a bool.
 */
using System;
using System.Runtime.InteropServices;
using AlteTor.Comms;

namespace AlteTor.Client.Office.Comms
{
    [Guid("DE49C1F8-332B-4153-8830-DCBB1DEDC93C")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMessageViewer
    {
        bool Display(IStandardMessage msg);
    }
}
