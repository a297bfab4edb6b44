using System;
using System.IO;
using Microsoft.Office.Interop.Word;

namespace AlteTor.Client.Office
{
    public class SmartDocument
    {
        public string BaseTemplateDir { get; set; }
        public string FindTemplate(string templatename)
        {
            if (Directory.Exists(BaseTemplateDir))
            {
                return searchforFile(BaseTemplateDir, templatename);
            }
            return string.Empty;
        }

        private string searchforFile(string directoryname, string filename)
        {
            string fullname = Path.Combine(directoryname, filename);
            if (File.Exists(fullname)) return fullname;

            //
            //loop thru all the folders looking for the file
            foreach (string efolder in Directory.GetDirectories(directoryname))
            {
                string found = searchforFile(efolder, filename);
                if (found != string.Empty) return found;
            }
            // not here
            return string.Empty;
        }

        /// <summary>
        /// open the document. First if template doesn't exist in
        /// application template folder, check the base template directory
        /// </summary>
        /// <param name="templatename"></param>
        /// <param name="app"></param>
        /// <returns></returns>
        public Document CreateDocument(string templatename, Microsoft.Office.Interop.Word.Application app)
        {
            // use the word manager to get the app - this may open the process if it is not running
           WordManager  wm = new WordManager();
           if (app == null)
               app = wm.App();
            // try to create a document from just the document name - it will search the 
            // templates folder in the local app
            Document doc = null;
            try
            {
                doc = app.Documents.Add(templatename, 
                    NewTemplate: Type.Missing, DocumentType: Type.Missing, 
                    Visible: Type.Missing);
            }
            catch
            {

            }
            if (doc != null) return doc;

            // look thru the template base directory
            templatename = FindTemplate(templatename);
            if (templatename != string.Empty)
            {
                Documents docs = app.Documents;
                doc = docs.Add(templatename);
                return doc;
            }
            return null;
        }

    }


}
