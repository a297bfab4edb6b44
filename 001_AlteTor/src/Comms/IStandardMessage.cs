/*
 * Declares the COM contract for one addressed message with sender, recipient, subject and body,
 * plus a phone-number normaliser that takes an optional country hint.
 */
using System.Runtime.InteropServices;

namespace AlteTor.Comms
{
    [ComVisible(true)]
    [GuidAttribute("20C0B1A1-1D3D-40C4-9E9D-4D2B4009D8F9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IStandardMessage
    {

        string To { get; set; }
        string From { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        string CleanPhoneNumber(string phno, string countryhint="");
    }
}
