/*
 * Posts the map definition to a report rendering service as form data, decodes the returned image,
 * saves it to a temp file and embeds it as a picture on the active sheet at the top-left of
 * TargetRange, scaled to 60%. MapDefinition and TargetRange must be set before getMap is called.
 */
using System;

using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace AlteTor.Client.Office
{
    class MapMaker
    {
        #region PROPERTIES
        public string countryFilter { get; set; }
        public Microsoft.Office.Interop.Excel.Range TargetRange { get; set; }
        /// <summary>
        /// XML for the whole map, such as the output of mapDefinition; it is sent as the
        /// MapDefinition form field.
        /// </summary>
        public string MapDefinition { get; set; }
        #endregion



        const string szMapRenderingServiceURL = "http://www2.maps.example/reportserver?/Applicants/MapMaker&rs:Command=Render&rs:Format=IMAGE";
        public void getMap()
        {
            string szConn = string.Format(szMapRenderingServiceURL);
            System.Text.StringBuilder postDataSbTest = new System.Text.StringBuilder();
            postDataSbTest.Clear();
            postDataSbTest.Append("rc:OutputFormat=JPEG");
            postDataSbTest.Append("&MapDefinition=");
            // URL-encoding keeps characters such as <, & and = in the XML from splitting the form
            // body into extra fields.
            postDataSbTest.Append(System.Net.WebUtility.UrlEncode(MapDefinition));

            

            // After encoding, the body is plain ASCII, so its byte count is the ContentLength set
            // below.
            byte[] postData = System.Text.ASCIIEncoding.UTF8.GetBytes(postDataSbTest.ToString());

            System.Net.HttpWebRequest webRequestTest = System.Net.WebRequest.Create(szConn) as System.Net.HttpWebRequest;
            System.Net.CredentialCache credentialCache = new System.Net.CredentialCache();
            // The cache entry covers the report server root, so the render request under it
            // authenticates with NTLM.
            credentialCache.Add(new Uri("http://www2.maps.example/reportserver")
            , "NTLM", new System.Net.NetworkCredential("mapuser", "<password>", "MAPDOMAIN"));
            
            webRequestTest.Credentials = credentialCache;
            webRequestTest.Method = "POST";
            // ContentLength has to be set before GetRequestStream and must match the bytes
            // written.
            webRequestTest.ContentLength = postData.Length;
            webRequestTest.ContentType = "application/x-www-form-urlencoded";

            // write the data to be posted to the Request Stream
            System.IO.Stream requestStream = webRequestTest.GetRequestStream();
            requestStream.Write(postData, 0, postData.Length);
            requestStream.Close();

            webRequestTest.KeepAlive = true;



            System.Net.HttpWebResponse webResponseTest = webRequestTest.GetResponse() as System.Net.HttpWebResponse;
            // A response that is not an image makes FromStream throw, so nothing is inserted.
            System.Drawing.Image image = System.Drawing.Image.FromStream(webResponseTest.GetResponseStream());
            // The same file name is overwritten on every call.
            string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp.jpeg");
            image.Save(tempFile);


            // The picture goes on whichever sheet is active, which need not be the sheet holding
            // TargetRange.
            Microsoft.Office.Interop.Excel._Application excelApp = AddinModule.CurrentInstance.ExcelApp;
            Microsoft.Office.Interop.Excel.Worksheet activeSheet = excelApp.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
            
            
            if (activeSheet != null)
            {
                float Top = (float)Convert.ToInt32(TargetRange.Top);
                float Left = (float)Convert.ToInt32(TargetRange.Left);
                
                
                // LinkToFile false and SaveWithDocument true embed the picture, so the temp file
                // can change later without affecting it.
                Microsoft.Office.Interop.Excel.Shape s = activeSheet.Shapes.AddPicture(tempFile, Microsoft.Office.Core.MsoTriState.msoFalse, 
                    Microsoft.Office.Core.MsoTriState.msoTrue, Left, Top, image.Width, image.Height);
                float width = 0.6f;
                float height = 0.6f;
                //size of picture in Excel needs to be as a ratio
                s.ScaleHeight(height, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                s.ScaleWidth(width, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                
                
                
            }
            // The image is released only after its Width and Height have been read for AddPicture.
            image.Dispose();
            webResponseTest.Close();
            

           

            


        }

    }
}
