/*
 * Shows a message to COM callers in a modal dialog. Display wraps the incoming message in a
 * StandardMessageViewModel, opens a StandardMessageView over it, and returns the view model's OK
 * flag as its answer.
 */
using System;
using System.Runtime.InteropServices;
namespace AlteTor.Client.Office.Comms
{
    [ComVisible(true)]
    [Guid("98D61D9F-717B-4B23-8FD0-C5441521C0C4")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IMessageViewer))]
    [ProgId("Altetor.MessageViewer")]
    public class MessageViewer : AlteTor.Client.Office.Comms.IMessageViewer
    {
        public AlteTor.Comms.StandardMessage Message
        {
            get;
            set;
        }

        public MessageViewer()
        {
        }
        public bool Display(AlteTor.Comms.IStandardMessage msg)
        {
            StandardMessageViewModel context = new StandardMessageViewModel(msg);
            Client.StandardMessageView w = new StandardMessageView(context);
            // ShowDialog blocks until the window closes, so OK is read only after the user has
            // answered.
            w.ShowDialog();
            return context.OK;
        }

    }
   
}
