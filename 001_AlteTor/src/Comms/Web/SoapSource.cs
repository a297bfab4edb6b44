namespace AlteTor.Comms.Web {
    using System;
    using System.IO;
    using System.Xml;
    using System.Net;
    /// <summary>
    /// Summary description for soapSource 
    /// </summary>
    public class SoapSource : httpSource{
        public SoapSource() {       }
        
        // required elements for a Soap source are present here
        public String Namespaces { get; set; }
        public String SoapMethod { get; set; }
        public String SoapArgs {get; set; }
        public String SoapAction {get; set; }

        protected override void ConfigureRequest(HttpWebRequest req) {
            // Configure the Soap Request
            req.ContentType = "text/xml";
            req.Headers.Add("SOAPAction", SoapAction);
        }

        public override String Download() {
            DestinationFileName = System.IO.Path.GetTempFileName(); 
            Method = "POST";

            // assemble a soap packet and POST it
            PostData = makeSoapPacket();
            return base.Download();
        }

        public XmlDocument GetXmlDocument() {
            XmlDocument docx = new XmlDocument();
            docx.XmlResolver = null;
            String file = Download();
            docx.Load(file);
            File.Delete(file);
            return docx;
        }
        public String GetXml() {
            return GetXmlDocument().OuterXml;
        }
        // generate the SOAP message, given method, namespaces and the args strings
        private String makeSoapPacket() {
            if (Namespaces == null)
                Namespaces = "xmlns=\"http://tempuri.org/\"";
            return string.Format("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><{0} {1}>{2}</{0}></s:Body></s:Envelope>",
                SoapMethod, Namespaces, SoapArgs);

        }
    }
}
