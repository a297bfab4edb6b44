/*
 * Declares the events a message maker raises, both as .NET delegates and as an IDispatch-only
 * interface whose fixed DispIds let late-bound COM clients handle them. BeforeSend lets a handler
 * cancel a message through its out flag.
 */
using System;
using System.Runtime.InteropServices;
using AlteTor.Comms.Email;

namespace AlteTor.Comms.Email
{
    public delegate void BeforeSendDelegate(StandardMessage msg, out bool cancel);
    public delegate void SendErrorDelegate(StandardMessage msg, String ErrorMessage);

    [ComVisible(true)]
    [GuidAttribute("C6B81DC0-7C2F-4476-8940-4FF3A22A32CD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMessageMakerEvents
    {
        [DispId(1)]
        void BeforeSend (StandardMessage msg,out bool cancel);
        [DispId(2)]
        void SendError (StandardMessage msg,String ErrorMessage);

    }
}
