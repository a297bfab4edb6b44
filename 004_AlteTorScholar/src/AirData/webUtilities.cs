/*
 * Sends HTTP GET and POST requests and parses each response body into an HtmlAgilityPack document.
 * postASPNETForm turns a page's form fields plus caller values into a URL-encoded body and passes
 * it to the byte-array POST overload, which the string overload also feeds after UTF-8 encoding;
 * getRequestObject builds every request with the same headers.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace AlteTor.Scholar.AirData
{
    internal class webUtilities
    {
        /// <summary>
        /// The caller's dictionary is changed in place: form fields it lacks are added with their
        /// page values, and keys it maps to an empty string are removed, so passing "" drops that
        /// field from the post.
        /// </summary>
        public static HtmlDocument postASPNETForm(HtmlDocument ohtml, string URL, Dictionary<string,string> dic ) 
        {
            HtmlNode form;
            form = ohtml.GetElementbyId("aspnetForm");
            // The XPath begins with //, so it matches inputs and selects anywhere in the document,
            // not only inside the form; if there is no aspnetForm element, form is null and this
            // line throws.
            foreach (HtmlNode htmlNode in form.SelectNodes("//input|//select"))
            {
                string name = htmlNode.GetAttributeValue("name","");
                if (dic.ContainsKey(name))
                {
                    if (dic[name] == string.Empty)
                    {
                        dic.Remove(name);
                    }
                }
                else {
                    dic.Add(htmlNode.GetAttributeValue("name", ""), htmlNode.GetAttributeValue("value", ""));
                }
            }

            string strPostData = string.Empty;
            foreach (string akey in dic.Keys)
            {
                // Entities are decoded first, then only $, + and / are percent-encoded and keys
                // are left as they are; for example the value "a+b/c" is sent as "a%2Bb%2Fc".
                strPostData += "&" + akey + "=" + HtmlAgilityPack.HtmlEntity.DeEntitize(dic[akey]).Replace("$","%24").Replace("+","%2B").Replace("/","%2F");
            }
            // Substring(1) drops the leading "&", so "&k=v&n=m" becomes "k=v&n=m"; an empty
            // dictionary leaves an empty string, and Substring then throws.
            byte[] data = UTF8Encoding.UTF8.GetBytes(strPostData.Substring(1));
            return getPostResponsePage(URL,data);
        }
        public static HtmlDocument getGetResponsePage(string URL)
        {
            HttpWebRequest request = getRequestObject(URL);
            request.Method = "GET";
            request.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            HttpWebResponse objResp = request.GetResponse() as HttpWebResponse;
            string strContent = new StreamReader(objResp.GetResponseStream()).ReadToEnd();
            objResp.Close();
            HtmlDocument hdoc = new HtmlDocument();
            hdoc.LoadHtml(strContent);
            return hdoc;
        }
        public static HtmlDocument getPostResponsePage(string URL, string postString)
        {
            byte[] postData = UTF8Encoding.UTF8.GetBytes(postString);
            return getPostResponsePage(URL, postData);
        }
        public static HtmlDocument getPostResponsePage(string URL, byte[] postData)
        {
            HttpWebRequest request = getRequestObject(URL);
            request.Method = "POST";
            request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
            request.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = postData.Length;
            Stream reqStream = request.GetRequestStream();
            reqStream.Write(postData, 0, postData.Length);
            reqStream.Close();
            HttpWebResponse objResp = request.GetResponse() as HttpWebResponse;
            // GetResponse throws WebException for 4xx and 5xx statuses, so they never reach this
            // check; any other non-OK status returns null.
            if (objResp.StatusCode == HttpStatusCode.OK)
            {
                URL = objResp.ResponseUri.AbsoluteUri;
                string strContent = new StreamReader(objResp.GetResponseStream()).ReadToEnd();
                objResp.Close();
                HtmlDocument hdoc = new HtmlDocument();
                hdoc.LoadHtml(strContent);
                return hdoc;
            }
            else
            {
                return null;
            }
        }
        private static HttpWebRequest getRequestObject(string URL)
        {
            // This setting is process-wide, so POSTs send their body straight away instead of
            // first sending an Expect: 100-continue header and waiting for the reply.
            ServicePointManager.Expect100Continue = false;
            HttpWebRequest Request = WebRequest.Create(URL) as HttpWebRequest;
            string webProxy = string.Empty;
            Request.UserAgent = "Mozilla/4.0";
            Request.Accept = "*/*";
            Request.Headers.Add("Accept-Language", "en-AU");
            Request.Headers.Add("Accept-Encoding", "gzip, deflate");
            if (webProxy.Length > 0)
            {
                Request.Proxy = new WebProxy(webProxy, 8080);
                Request.Proxy.Credentials = new NetworkCredential("PROXY_USER", "PROXY_PASSWORD", "PROXY_DOMAIN");
            }
            return Request;
        }
    }
}
