namespace AlteTor.Comms.Email {
    using System;
    using System.Runtime.InteropServices;

    using AlteTor.Common;
    using AlteTor.Comms;
    using AlteTor.Comms.SMS;
    using AlteTor.Comms.Properties;
    using System.Xml.XPath;

    [Guid("8F26467D-A39C-46F6-A60A-ECFD72BB162C")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IMessageMaker))]
    [ComSourceInterfaces(typeof(AlteTor.Comms.Email.IMessageMakerEvents))]
    [ProgId("Altetor.MessageMaker")]
    public class MessageMaker : IMessageMaker {

        public StandardMessageTemplate Template { get; set;}
        public IMessageRenderer PrimaryRenderer { get; set; }
        public DocumentDataSource DataSource { get; set;}
        public event BeforeSendDelegate BeforeSend;
        public event SendErrorDelegate SendError;

        public MessageMaker() {
            PrimaryRenderer = new ClickatellApiXML();
        }

        public void MakeMessages() {
            
            this.DataSource.Reset();
            StandardMessage sms;
            while (DataSource.MoveNext()) {
                //make the message
                sms = Template.ResolveTokens(DataSource);
                if (!raiseBeforeSend(sms)) {
                    // render the message
                    // we need to create a message capture
                    // and send it out
                    try {
                        PrimaryRenderer.RenderMessage(sms);
                    } catch (Exception x) {
                        raiseSendError(sms, x.Message);
                    }
                }
            }
        }
        
        // given a rowset of data items, and a string tokeniser
        // generate a series of outputs that can be actualised as emails or messages

        private bool raiseBeforeSend(StandardMessage msg) {
            bool cancel = false;
            if (BeforeSend != null) {
                BeforeSend(msg, out cancel);
            }
            return cancel;
        }
        private void raiseSendError(StandardMessage msg, String ErrorMessage) {
            if (SendError != null)
                SendError(msg, ErrorMessage);
        }

    }
}
