namespace AlteTor.Comms.Web {
    using System.IO;

    /// <summary>
    /// when the URL is reference a SharePoint file location
    /// the call needs some handholding to get the last segment of the url
    /// option to adjust the destination
    /// </summary>
    public class SPSource : httpSource {
        public override string Download() {
            if (string.IsNullOrEmpty(DestinationFileName)) {
                this.DestinationFileName = Path.Combine(
                    Path.GetTempPath() , Path.GetFileName(this.Url)
                    );
            }
            return base.Download ();
        }
    }
}
