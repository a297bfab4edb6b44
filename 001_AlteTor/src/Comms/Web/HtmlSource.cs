namespace AlteTor.Comms.Web {
    using System;
    using System.IO;
    using System.Net;
    using HtmlAgilityPack;

    /// <summary>
    /// Uses the HtmlAgilityPack to read in an Html page as the WebResponse
    /// Returns this as an HtmlAgilityPack.HtmlDocument
    /// Typical use is to load a webpage then use Instance.SelectNodes("//xpath")[0].NodeValue etc.
    /// </summary>
    public class HtmlSource : httpSource {
        public HtmlSource() { }
        
        public HtmlDocument GetResponsePage() {
            HttpWebResponse resp = this.getResponse();
            StreamReader str = new StreamReader(resp.GetResponseStream());
            String s = str.ReadToEnd();
            resp.Close();
            HtmlDocument htd = new HtmlDocument();
            htd.LoadHtml(s);
            return htd;
        }
    }
}
