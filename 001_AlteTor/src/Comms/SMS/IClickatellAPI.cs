/*
 * Declares the COM contract for an SMS gateway client that authenticates with an API ID, user and
 * password, keeps a session ID, and sends a StandardMessage, returning an SMSResponse.
 */
using System;
using System.Runtime.InteropServices;

namespace AlteTor.Comms.SMS
{
    [ComVisible(true)]
    [GuidAttribute("9DFE6FCD-B20C-4DF5-9442-7B39F3441C70")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IClickatellAPI
    {
        SMSResponse Send(StandardMessage msg);

        String Authenticate();

        String APIID { get; set; }

        String User { get; set; }

        String Password { get; set; }

        String SessionID { get; set; }
    }
}
