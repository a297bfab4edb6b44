namespace AlteTor.Comms.Web {
    using System;

    using AlteTor.Common;
    
    /// <summary>
    /// AlteTor.Comms.Web.SSRSSource is used to access SQL Server Reporting Service (SSRS) reports via HTTP.
    /// It tunnels through to an HttpSource, but clears what's in the way and presets some values to SSRS:methods
    /// The main placeholder are ReportServerUrl and the Report Url
    /// The Download method will write the response to a file and return that path
    /// caller by default will tell it to open the file, or you can use DownloadOpen to get a reference back to the active object type
    /// </summary>
    public class SSRSSource : httpSource{
        public SSRSSource() {
            ReportServerUrl = string.Empty;
            ReportPath = string.Empty;
            RenderFormat = "EXCEL";
            OutputFormat = string.Empty;
            ReportParameters = string.Empty;
        }
        public String ReportServerUrl { get; set; }
        public String ReportPath { get; set; }
        public String RenderFormat { get; set; }
        public String OutputFormat { get; set; }

        public String ReportParameters { get; set; }

        public override string Download() {

            Url = string.Format("{0}?{1}&rs:Command=Render&rs:Format={2}", ReportServerUrl, ReportPath, RenderFormat);
            
            // the post data contains extras only  - set it from the params setting

            PostData = OutputFormat.Length > 0 ? string.Format("&rc:OutputFormat={0}", OutputFormat) : string.Empty;
            // prefix ReportParameters with & unless it already starts with one
            if (ReportParameters.Length > 0) PostData += (ReportParameters.Substring(0,1) == "&" ? "":"&") + ReportParameters;
            // chop leading & off;
            if (PostData.Length > 0) PostData = PostData.Substring(1);

            Method = "POST";
            // start the download

            return base.Download();
        }



    }
}
