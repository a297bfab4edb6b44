/*
 * Holds a message's addressing and content independent of channel, with every text field starting
 * empty. It also normalises phone numbers into digit-only international form, using a country
 * dial-prefix table from the project's resources.
 */
namespace AlteTor.Comms {
    using System;
    using System.Linq;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Xml;

    using AlteTor.Common;
    using AlteTor.Comms;
    using AlteTor.Comms.Properties;

    // a standard message definition independent of how it's communicated 
    [Guid("E6BF09B2-9A4B-4F5F-A3C0-5292013832A3")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IStandardMessage))]
    [ProgId("Altetor.StandardMessage")]
    public class StandardMessage : IStandardMessage {

        public StandardMessage() { 
            To = string.Empty;
            From = string.Empty;
            Subject = string.Empty;
            Body = string.Empty;
        }
        public string To { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string[] Attachments { get; set; }

        /// <summary>
        /// Parses the resource table on every call and returns the p attribute of the C element
        /// whose c attribute equals the country. An unknown country gives an empty prefix.
        /// </summary>
        private String getCountryPrefix(String country) {
            XmlDocument sDocument = new XmlDocument();
            sDocument.LoadXml(Resources.CountryDialPrefixes);
            XmlAttribute sNode = sDocument.SelectSingleNode(String.Format("//C[@c=\"{0}\"]/@p", country)) as XmlAttribute;
            if (sNode != null)
                return sNode.Value;
            return String.Empty;
        }

        private String strip(String phno) {
            var rtn = new StringBuilder(phno.Length);
            for (int i = 0; i < phno.Length; i++) {
                if (!Char.IsDigit(phno[i])) continue;
                rtn.Append(phno[i]);
            }
            return rtn.ToString();
        }
        /// <summary>
        /// A leading + marks an international number, so only its digits are kept and the + itself
        /// is dropped. Otherwise, with prefix 44 and input "0123 456", the digits 0123456 lose one
        /// leading zero and become 44123456.
        /// </summary>
        public String CleanPhoneNumber(String phno, String countryhint="") {
            phno = phno.Trim();
            if (phno.StartsWith("+")) {
               return strip(phno);
            } else {
                String sPrefix = getCountryPrefix(countryhint);
                // An empty prefix matches every string, so an unknown or empty country ends in the
                // strip-only branch.
                if (!phno.StartsWith(sPrefix)) {
                    phno = strip(phno);
                    if (phno.StartsWith("0")) 
                        phno = phno.Substring(1);
                    return sPrefix + phno;
                } else {
                    return strip(phno);
                }
            }
        }
    }
}
