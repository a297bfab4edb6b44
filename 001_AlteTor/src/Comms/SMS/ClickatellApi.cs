/*
 * Defines a Clickatell SMS sender as a message renderer. Subclasses supply Send and Authenticate,
 * while the credentials, API id and RenderMessage live here, so MessageMaker can drive any
 * subclass.
 */
namespace AlteTor.Comms.SMS {
    using System;

    using AlteTor;
    using AlteTor.Comms;
    using AlteTor.Comms.Email;
    using AlteTor.Comms.SMS;
    
    using AlteTor.Common;

    public class SMSResponse {
        public string MsgID { get; set; }
        public string To { get; set; }
        public string ErrorMessage { get; set; }

        public SMSResponse() {
            MsgID = string.Empty;
            To = string.Empty;
            ErrorMessage = string.Empty;
        }
    }
    public abstract class ClickatellApi : IClickatellAPI, AlteTor.Comms.Email.IMessageRenderer {
        public abstract SMSResponse Send(AlteTor.Comms.StandardMessage sms);

        public string APIID { get; set; }
        public string User { get; set;}
        public string Password { get; set; }
        public String SessionID { get; set; }
        private String DeliverToTemplate {get; set;}

        public abstract String Authenticate();

        /// <summary>
        /// The SMSResponse from Send is discarded, so a renderer caller sees failures only as
        /// exceptions thrown by Send.
        /// </summary>
        public virtual void RenderMessage(StandardMessage msg) {
            this.Send(msg);
        }

        /// <summary>
        /// Renderer-neutral alias for APIID, read and written straight through to it.
        /// </summary>
        string IMessageRenderer.ConnectionID {
            get {
                return this.APIID;
            }
            set {
                APIID = value;
            }
        }
    }
}
