/*
 * Sends one SMS through Clickatell's XML interface. msgXml builds a clickAPI/sendMsg document from
 * a StandardMessage and the inherited APIID, User and Password. Send posts that document as a form
 * field and reads the gateway's reply. A reply with apiMsgId becomes an SMSResponse, while a reply
 * with fault becomes an exception, which MessageMaker.MakeMessages turns into its SendError event.
 * No session is kept, so each call carries the credentials again.
 */
namespace AlteTor.Comms.SMS {
    using System;
    using System.Linq;
    using System.Text;
    using System.Runtime.InteropServices;

    using AlteTor;
    using AlteTor.Comms;
    using AlteTor.Comms.SMS;
    using System.Xml;
    using System.Net;
    using System.IO;

    /// <summary>
    /// With ClassInterfaceType.None, COM clients creating Altetor.ClickatellApiXML see only the
    /// IClickatellAPI members as the default interface.
    /// </summary>
    [Guid("B25A4DA0-FCE1-4317-A7B6-2E7D9B553CFA")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IClickatellAPI))]
    [ProgId("Altetor.ClickatellApiXML")]
    public class ClickatellApiXML : ClickatellApi, AlteTor.Comms.Email.IMessageRenderer{
        public override SMSResponse Send(StandardMessage msg) {
            // prepare the xml
            
            String msgxml = msgXml(msg).OuterXml;
            
            // URL encode and prepare to post.
            String url = string.Format("http://api.clickatell.com/xml/xml");
            // The body is a single form field, data=<url-encoded xml>, so characters such as < and
            // & in the XML survive form encoding. The byte count of the UTF-8 text sets
            // ContentLength.
            StringBuilder msgData = new StringBuilder();
            msgData.Append("data=");
            msgData.Append(WebUtility.UrlEncode(msgxml));
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(msgData.ToString());
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
            req.Method = "POST";
            req.ContentLength = bytes.Length;
            req.ContentType = "application/x-www-form-urlencoded";
            Stream os = req.GetRequestStream();
            os.Write(bytes, 0, bytes.Length);
            os.Close();
            req.KeepAlive = true;
            HttpWebResponse resp = req.GetResponse() as HttpWebResponse;

            // 200 OK or 202 Accepted: the reply is the gateway's xml
            if (resp.StatusCode == HttpStatusCode.OK || resp.StatusCode == HttpStatusCode.Accepted) {
                // post the result back as xml
                StreamReader sr = new StreamReader(resp.GetResponseStream());
                // External resolution is off, so a DTD or entity reference in the reply is not
                // fetched.
                XmlTextReader xr = new XmlTextReader(sr);
                xr.XmlResolver = null;
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(xr);
                // verify that we have managed to send it exactly once. Any less and its an error
                XmlElement resultx = xdoc.SelectSingleNode("//apiMsgId") as XmlElement;
                SMSResponse rtn = new SMSResponse();
                // A found apiMsgId means the gateway accepted the message. The first to element in
                // the reply gives the recipient it recorded.
                if (resultx != null) {
                    String msgid = resultx.InnerText;
                    String to = xdoc.SelectSingleNode("//to").InnerText;
                    rtn.MsgID = msgid;
                    rtn.To = to;
                }
                // extract errors
                else {
                    // Without apiMsgId, the reply's fault text becomes the exception message the
                    // caller receives instead of a response.
                    resultx = xdoc.SelectSingleNode("//fault") as XmlElement;
                    String err = resultx.InnerText;
                    xr.Close();
                    throw new Exception(err);
                }
                xr.Close();
                return rtn;
            }
            // Any other status that reaches here, such as 201 or 204, closes the response and
            // yields null.
            resp.Close();
            return null;
        }

        public override string Authenticate() {
            return string.Empty;
        }

        private XmlDocument msgXml(StandardMessage sms) {
            try {
                XmlDocument rtn = new XmlDocument();
                rtn.LoadXml("<clickAPI><sendMsg/></clickAPI>");
                XmlElement msgElem = rtn.DocumentElement.SelectSingleNode("//sendMsg") as XmlElement;
                
                // Children are added in the order api_id, user, password, to, text. InnerText
                // escapes each value, so a body containing < or & still gives valid XML.
                XmlElement x = rtn.CreateElement("api_id");
                x.InnerText = APIID;
                msgElem.AppendChild(x);

                x = rtn.CreateElement("user");
                x.InnerText = User;
                msgElem.AppendChild(x);

                x = rtn.CreateElement("password");
                x.InnerText = Password;
                msgElem.AppendChild(x);

                x = rtn.CreateElement("to");
                x.InnerText = sms.To;
                msgElem.AppendChild(x);

                x = rtn.CreateElement("text");
                x.InnerText = sms.Body;
                msgElem.AppendChild(x);
                // add concatenation of we need more than one packet - In windows phones, packets always fit within 160 characters - in "old style" phones. messages can be restricted to a mximum of 154 characters, or parts of extended messages can be lost
                int l = sms.Body.Length;
                // A body over 160 characters asks for l / 153 + 1 parts: 200 characters gives 1 +
                // 1 = 2, and 400 gives 2 + 1 = 3.
                if (l > 160) {
                    int concat = (l / 153) + 1;
                    x = rtn.CreateElement("concat");
                    x.InnerText = concat.ToString();
                    msgElem.AppendChild(x);
                }
                return rtn;
            } catch (Exception x) {
                // Any failure, including a null Body reaching Length, is rethrown with the
                // original as the inner exception and its stack trace in the message.
                throw new Exception(string.Format("Unable to create Xml {0}", x.StackTrace), x);
            }
        }

        void AlteTor.Comms.Email.IMessageRenderer.RenderMessage(StandardMessage sm) {
             Send(sm);
        }
    }
}
