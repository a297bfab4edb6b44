/*
 * Extends StandardMessage into a template whose To, Subject and Body hold tokens. Resolving it
 * against a data source yields a new StandardMessage with those fields substituted, plus the
 * attachment files found on disk. TemplateFormat picks the tokeniser, and BaseFolder and
 * AttachmentMask pick the files. The template itself is left unchanged, so MessageMaker can
 * resolve it once per row.
 */
namespace AlteTor.Comms {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using AlteTor.Common;
    using AlteTor.Comms;
    using System.IO;

    // a standard message definition independent of how it's communicated 
    [Guid("14FFEA5A-24B5-4707-9E7E-143AEC567978")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IStandardMessageTemplate))]
    [ProgId("Altetor.StandardMessageTemplate")]
    public class StandardMessageTemplate : StandardMessage, IStandardMessageTemplate {

        public StandardMessageTemplate() :base() {
            BaseFolder = string.Empty;
            AttachmentMask = string.Empty;
            TemplateFormat = 0;
        }
        public string BaseFolder { get; set; }
        public string AttachmentMask { get; set; }
        public int TemplateFormat { get; set; }

        public StandardMessage ResolveTokens(DocumentDataSource ds) {
            return resolveTokens(ds);
        }

        // given a document data source - do the appropriate tokeniser and return a new resolved standard message
        private StandardMessage resolveTokens (IDocumentDataSource ds) {
            StandardMessage rtn = new StandardMessage();
            rtn.Body = "Here I am"; 
            // Format 1 gives the XSLT tokeniser and any other value gives the %name% tokeniser.
            // The data source becomes its TokenSet before any field is replaced.
            StringTokeniser st = StringTokeniser.getTokeniser(TemplateFormat);
            rtn.Body += "\nMade the tokeniser";
            st.TokenSet = ds;
            rtn.Body += "\nset tokeniser data";
            
            rtn.Body = st.ReplaceTokens(Body);
            rtn.Subject = st.ReplaceTokens(Subject);
            rtn.To = st.ReplaceTokens(To);
            rtn.Attachments = AttachmentFiles(BaseFolder, AttachmentMask, ds);
            
            return rtn;
        }

        /// <summary>
        /// AttachmentMask is a semicolon list of masks, each optionally preceded by a folder. For
        /// reports\*.pdf;*.xls, the first entry searches BaseFolder\reports for *.pdf and the
        /// second searches BaseFolder itself for *.xls, both including subfolders. Missing folders
        /// are skipped, a file matched twice is listed once, and an empty mask gives an empty
        /// array.
        /// </summary>
        private String[] AttachmentFiles(String baseFolder, String attachments, IDocumentDataSource ds) {
            var sList = new List<String>();
            char[] sSplitChars = { ';' };
            String[] ss = attachments.Split(sSplitChars, StringSplitOptions.RemoveEmptyEntries);

            foreach (String f in ss) {
                String sFolder = string.Empty;
                String sMask = f;

                if (f.Contains("\\")) {
                    int x = f.LastIndexOf("\\");
                    sFolder = f.Substring(0, x);
                    sMask = f.Substring(x+1);
                }
                // Path.Combine returns sFolder alone when it is rooted, so an absolute folder in a
                // mask ignores BaseFolder.
                DirectoryInfo di = new DirectoryInfo(Path.Combine(baseFolder,sFolder));
                if (di.Exists) {
                    var fileList = di.GetFiles(sMask, SearchOption.AllDirectories);
                    foreach (var fn in fileList) {
                        if (!sList.Contains (fn.FullName))
                         sList.Add(fn.FullName);
                    }
                }
            }
            return sList.ToArray();
        }

        StandardMessage IStandardMessageTemplate.Resolve(IDocumentDataSource ds) {
            return resolveTokens(ds);
        }

        void IStandardMessageTemplate.PassIDocSource (IDocumentDataSource ds) {
            ds.Reset();
        }
        String IStandardMessageTemplate.StringFromIDocSource(IDocumentDataSource ds) {
            return "helloWorld";
        }
    }
}
