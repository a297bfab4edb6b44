namespace AlteTor.Comms.Web {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Diagnostics;
    using System.IO;
    using System.Net;

    using AlteTor.Common;
    // delegates and classes to manage a Http source for a Word document


    // the component provides two events, by which the host can obtain Credentials if they are missing

    public class httpSource {

        private string username_;
        private string pwd_;
        private string domain_;
        private string pusername_;
        private string ppwd_;
        private string pdomain_;
        // the shell runs files of these types as programs instead of opening them in an application,
        // so a downloaded file (named by the server) of such a type is not started
        private static readonly string[] programExtensions = { ".exe", ".com", ".bat", ".cmd", ".pif", ".scr", ".cpl", ".msi", ".msp",
            ".hta", ".js", ".jse", ".vbs", ".vbe", ".wsf", ".wsh", ".ps1", ".jar", ".lnk", ".url", ".reg", ".inf", ".msc", ".application" };
        private static bool opensAsDocument(String filename) {
            return filename != string.Empty && !programExtensions.Contains(Path.GetExtension(filename).ToLower());
        }
        public httpSource() {
            Method = "get";
            Url = string.Empty;
            PostData = string.Empty;
            DestinationFileName = string.Empty;
            username_= string.Empty;
            pwd_ = string.Empty;
            domain_ = string.Empty;
        }

        /// <summary>
        /// Set the endpoint of the Url to Http:Get or Http.POST
        /// </summary>
        public string Url { get; set; }
        public string Method { get; set; }
        public string PostData { get; set; }

        /// <summary>
        /// determines the name of file that is written when the download method is used.
        /// If this is not set then the temp directory is used
        /// if the value is a directory then this directory is used
        /// if value is a file path, then this is used for the file name
        /// if value is a file name, then the temps directory is used
        /// By default
        /// </summary>
        public string DestinationFileName { get; set; }
       
        // events from the parent host to set credentials
        public event CredentialsRequiredEventHandler CredentialsRequired;
        public event ProxyCredentialsRequiredEventHandler ProxyCredentialsRequired;
        public event StatusChangeEventHandler StatusChange;
        // event for host to pass back credential informatino

        public void SetCredentials(String username, String password, string domain) {
            username_ = username;
            pwd_ = password;
            domain_ = domain;
        }
        public void SetProxyCredentials(String username, String password, string domain) {
            pusername_ = username;
            ppwd_ = password;
            pdomain_ = domain;
        }

        // event handlers send a status message to the caller
        protected void fireStatusChange(string status) {
            if (StatusChange != null) StatusChange(this, status);
        }

        /// <summary>
        /// creates the file that the downloaded http content is written to
        /// </summary>
        /// <returns></returns>
        ///    
        private System.IO.FileStream targetStream(HttpWebResponse resp) {

            String dest = string.Empty;
            String filename = string.Empty;
            String destPath = string.Empty; 

            if (this.DestinationFileName != string.Empty) {
                // if there is no DOT in the destination file name, then it's an implicit
                // folder and the last segment is part of the file path
                if (this.DestinationFileName.IndexOf(".") == -1 ) {
                    destPath = DestinationFileName;
                } else {
                    // build up the filename from the destination file name
                    filename = Path.GetFileName(this.DestinationFileName);
                    destPath = Path.GetDirectoryName(this.DestinationFileName);
                }
            }
            // create a stream based on the output path
            FileStream target = null;
            

            // destpath is not used unless a valid path is given
            if (!Directory.Exists(destPath)) {
                // use temp folder if filename is not explicitly given
                destPath = Path.GetTempPath();
            } 

            // get the filename and validate
            // we may need to rename the file if another
            // process got there first
            
            // have to check this before filename is manipulated below
            if (filename == string.Empty) {
                // get the name from html headers
                string content = resp.Headers["Content-disposition"];
                if (content != null) {
                    int namepos = content.ToLower().IndexOf("filename=");
                    if (namepos >= 0) {
                        filename = content.Substring(namepos + "filename=".Length).Replace("\"", "").Trim();
                    }
                }
            }
            if (filename == string.Empty) {
                // get name from content type
                string ctype = resp.ContentType;
                switch (ctype.ToLower()) {
                    case "application/pdf":
                    filename = getTempFileName("pdf");
                    break;
                    default:
                    filename = getTempFileName("tmp");
                    break;
                }
            }

            string extn = Path.GetExtension(filename);
            filename = Path.GetFileNameWithoutExtension(filename);
            dest = Path.Combine(destPath, filename + extn);
            bool inuse = true;
            int filecount = 1;
            while (inuse) {
                try {
                    inuse = false;
                    target = File.Create(dest);
                } catch when (File.Exists(dest)) {
                    dest = Path.Combine(destPath, string.Format("{0} ({1}){2}", filename, ++filecount, extn));
                    inuse = true;
                }
            }
            return target;
        }        
        /// <summary>
        /// return a temporary Name for the output file
        /// </summary>
        /// <returns></returns>
        private String getTempFileName(String extension) {
            string path = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tmp";
            return Path.ChangeExtension(path,extension);
        }
        public virtual String Download() {
            // get the response first
            // the response will tell us whether we got the file or not
            fireStatusChange("Connecting");
            HttpWebResponse response = getResponse();
            if (response == null) return string.Empty;
            // careful here - the requested file may not exist;
            // we may find that we're dumping a html page as teh response
            // which will ruin things
                fireStatusChange("Downloading");            
            FileStream output;
            try {
                output = targetStream(response);
            } catch {
                // the file cannot be made: let the connection go before saying so
                response.Close();
                throw;
            }
            if (output != null) {
                swExtensions.CopyTo(response.GetResponseStream(), output);
                output.Close();
                response.Close();
                fireStatusChange("Completed");
                return output.Name;
                }   
            return string.Empty;
        }

        public void Open() {
        }

        public String DownloadAndOpen() {
            String filename = Download();
            // look at the filename, and open it in the relevant application if we can
            if (opensAsDocument(filename)) {
                fireStatusChange("Opening file");
                Process.Start(filename);
            }
            fireStatusChange("Completed");
            return filename;
        }

        public object DownloadOpenCom() {
            // opens a document and toss back a reference to the COM object
            // used with web pages etc
            String filename = Download();
            if (opensAsDocument(filename)) {
                Process.Start(filename);
            }
            fireStatusChange("Completed");
            return
                System.Runtime.InteropServices.Marshal.BindToMoniker(filename);
        }
        
        protected HttpWebResponse getResponse() {
            if (Method.ToLower() == "post")
                return GetPostResponse();
            else
                return getGetResponse();
        }

        // GetResponse reads the response, given that a credential is in the source host
        // calling GetResponse merely gets the headers back;
        // GetGetResponse reads the response, interpreting a response for credential requirement
        // by firing the appropriate event
        private HttpWebResponse getGetResponse() {
            Boolean needData = true;
            while (needData) {
                needData = false;
                HttpWebRequest req = null;
                try {
                    req = GetRequestObject(this.Url);
                    
                    if (username_ != string.Empty) {
                        // we have Credentials, so set them on the request
                        CredentialCache backupCreds = new CredentialCache();
                        backupCreds.Add(new Uri(Url), "NTLM", new NetworkCredential(username_, pwd_, domain_));
                        req.Credentials = backupCreds;
                    }

                    // if we get a response we are done, so set the return
                    // otherwise loop back around to try again
                    
                    req.Method = "GET";
                    req.KeepAlive = true;
                    return req.GetResponse() as HttpWebResponse;
               } catch (WebException wEx) {
                   if (!(wEx.Response is HttpWebResponse)) throw;
                   HttpStatusCode status = (wEx.Response as HttpWebResponse).StatusCode;
                   Boolean retry = false;
                   switch (status) {
                       case HttpStatusCode.Unauthorized:
                           // as long as something is listening, we'll have another try if we can
                           if (CredentialsRequired != null) { 
                             CredentialsRequired(this, out retry);
                               if (retry)
                                   needData = true;
                           } else {
                                throw (wEx);
                            }
                           break;
                       case HttpStatusCode.ProxyAuthenticationRequired:
                           if (ProxyCredentialsRequired != null) {
                               ProxyCredentialsRequired(this, out retry);
                               if (retry)
                                   needData = true;
                           } else throw (wEx);
                           break;

                          // Server errors are not recoverable - the exception is passed on
                        case HttpStatusCode.InternalServerError:
                        case HttpStatusCode.BadGateway:
                            throw (wEx);
                        default:
                           throw (wEx);
                   }
               }
            }
            return null;
        }
        protected virtual void ConfigureRequest(HttpWebRequest req) {
            if (req.Method == "POST")
                req.ContentType = "application/x-www-form-urlencoded";
        }
        private HttpWebResponse GetPostResponse() {
            Boolean needData = true;
            while (needData) {
                needData = false;
                HttpWebRequest req = null;

                try {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(PostData);
                    req = GetRequestObject(Url);

                    if (username_ != string.Empty) {
                        // we have Credentials, so set them on the request
                        CredentialCache backupCreds = new CredentialCache();
                        backupCreds.Add(new Uri(Url), "NTLM", new NetworkCredential(username_, pwd_, domain_));
                        req.Credentials = backupCreds;
                    }

                    // if we get a response we are done, so set the return
                    // otherwise loop back around to try again

                    req.Method = "POST";
                    req.ContentLength = bytes.Length;
                    ConfigureRequest(req);

                    Stream os = req.GetRequestStream();
                    os.Write(bytes, 0, bytes.Length);
                    os.Close();
                    req.KeepAlive = true;
                    return req.GetResponse() as HttpWebResponse;


                } catch (WebException wEx) {
                    if (!(wEx.Response is HttpWebResponse)) throw;
                    HttpStatusCode status = (wEx.Response as HttpWebResponse).StatusCode;
                    Boolean retry = false;
                    switch (status) {
                        case HttpStatusCode.Unauthorized:
                            // as long as something is listening, we'll have another try if we can
                            if (CredentialsRequired != null) {
                                CredentialsRequired(this, out retry);
                                if (retry)
                                    needData = true;
                            } else {
                                throw (wEx);
                            }
                            break;
                        case HttpStatusCode.ProxyAuthenticationRequired:
                            if (ProxyCredentialsRequired != null) {
                                ProxyCredentialsRequired(this, out retry);
                                if (retry)
                                    needData = true;
                            } else throw (wEx);
                            break;

                        // Server errors are not recoverable - the exception is passed on
                        case HttpStatusCode.InternalServerError:
                        case HttpStatusCode.BadGateway:
                            throw (wEx);
                        default:
                            throw (wEx);
                    }
                }
            
            }
        return null;
        }

        /// <summary>
        /// Imitate Mozilla, because Mozilla wants to work, and Clickatell will work with Mozilla
        /// Also be aware that Request may need to be in HTTP/1.1 style
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private HttpWebRequest GetRequestObject(String url) {
            ServicePointManager.Expect100Continue = false;
            HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;

            req.UserAgent = "Mozilla/4.0"; // use a Mozilla format - so it will work with all
            req.Accept = "*/*";
            req.Headers.Add("Accept-Language", "en-AU");
            req.Headers.Add("Accept-Encoding", "gzip, deflate");
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            if (pusername_ != null && req.Proxy != null)
                req.Proxy.Credentials = new NetworkCredential(pusername_, ppwd_, pdomain_);

            return req;
        }
    }
}
