/*
 * Replaces tokens in a template string in one of two ways chosen by getTokeniser. SimpleTokeniser
 * substitutes start-name-end markers with values from a DocumentDataSource. XSLTTokeniser treats
 * the whole template as an XSLT stylesheet and runs it over an XML document. Callers set TokenSet
 * before calling ReplaceTokens, and each subclass reads it as the type it needs.
 */
namespace AlteTor.Comms {
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Xsl;
    using System.IO;

    using AlteTor.Common;

    public abstract class StringTokeniser {
        // has an object that can be tokenised.
        // the forms of this object vary depending on the message being generated
        public virtual object TokenSet { get; set;}

        /// <summary>
        /// Format 1 gives the XSLT tokeniser; every other value, 0 included, gives the simple one
        /// with % delimiters.
        /// </summary>
        public static StringTokeniser getTokeniser(int TemplateFormat) {
            if (TemplateFormat == 1) return new XSLTTokeniser();
            return new SimpleTokeniser();
        }

        // each StringTokeniser must implement this function
        public abstract String ReplaceTokens(string input);
    }

    /// <summary>
    /// the simple tokeniser just looks for tokens that are bookeneded by % signs
    /// and replaces them with values from a document data source
    /// </summary>
    public class SimpleTokeniser : StringTokeniser {

        /// <summary>
        /// TokenSet is read as a DocumentDataSource, so it is null when TokenSet holds another
        /// type.
        /// </summary>
        private DocumentDataSource DataSource { get { return TokenSet as DocumentDataSource; } }
        public SimpleTokeniser () {
            setTokenDelimiters("%", "%");
        }
        public SimpleTokeniser (String tokenStart, String tokenEnd) {
            setTokenDelimiters(tokenStart, tokenEnd);
        }
        public SimpleTokeniser (DocumentDataSource dataSource) {
            TokenSet = dataSource;
            setTokenDelimiters("%", "%");
        }
        public SimpleTokeniser (DocumentDataSource dataSource, String tokenStart, String tokenEnd) {
            TokenSet = dataSource;
            setTokenDelimiters(tokenStart, tokenEnd);
        }
        private void setTokenDelimiters(String tokenStart, String tokenEnd) {
            TokenStart = tokenStart;
            TokenEnd = tokenEnd;
        }

        private String TokenStart { get; set;}
        private String TokenEnd { get; set;}

        /// <summary>
        /// Scans left to right, copying the text before each start marker and replacing
        /// start-name-end with the source's value for that name. A start with no later end is kept
        /// as it is, so "Dear %Name%, 50% off" gives "Dear " + value + ", 50% off". A pair of
        /// adjacent markers looks up an empty name.
        /// </summary>
        public override string ReplaceTokens(string input) {
            string work = input;
            int marker = 0;
            string output = string.Empty;
            while ((marker = work.IndexOf(TokenStart)) > -1) {
                output += work.Substring(0, marker);
                work = work.Substring(marker+TokenStart.Length);
                if ((marker = work.IndexOf(TokenEnd)) > -1) {
                    String name = work.Substring(0, marker);
                    work = work.Substring(marker + TokenEnd.Length); 
                    output += this.DataSource.getValue(name).ToString();
                } else
                    output += TokenStart;
            }
            output += work;
            return output;
        }
    }

    public class XSLTTokeniser : StringTokeniser {

        /// <summary>
        /// Takes TokenSet as either an XmlDocument or an XMLDocumentDataSource, whose Xml is used;
        /// any other type gives null.
        /// </summary>
        public  XmlDocument SourceData { 
            get {
                return TokenSet as XmlDocument ?? (TokenSet as XMLDocumentDataSource)?.Xml; 
            }
            set { TokenSet = value; }
        }
        /// <summary>
        /// The input is the stylesheet text itself. It is compiled with external resolution off, so
        /// referenced DTDs and entities are not fetched, then applied to SourceData, and the output
        /// is returned as a string.
        /// </summary>
        public override string ReplaceTokens(string input) {
            XmlDocument transform = new XmlDocument();
            transform.XmlResolver = null;
            transform.LoadXml(input);
            
            XslCompiledTransform trans = new XslCompiledTransform();
            StringReader schemaReader = new StringReader(input);

            XmlTextReader xReader = new XmlTextReader(schemaReader);
            xReader.XmlResolver = null;
            trans.Load(xReader);

            XmlNodeReader reader = new XmlNodeReader(SourceData);

            StringBuilder output = new StringBuilder(); 
            StringWriter writer = new StringWriter(output);
            trans.Transform(reader, null, writer);
            return output.ToString();
        }
    }
}
