using Microsoft.Office.Interop.Word;
using System;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// /https://msdn.microsoft.com/en-us/library/office/ff841324.aspx
    /// Microsoft have written clunky code for that. We rewrite it.
    /// This class does't do everything Word does;
    /// <c>
    /// wdCustomDocProp props = new wdCustomDocProp();
    /// props.InsertDocProperty(Document, "DSN"); 
    /// </c>
    /// </summary>
    class wdCustomDocProp
    {
        public void InsertDocProperty(Document odoc, string propertyname)
        {
            try
            {
                object oMissing;
                object oField;

                // If there is already some selected text, ignore it and
                // collapse the selection with an Arbitrary End order.
                if (odoc.Application.Selection.Range.Text != null)
                {
                    oMissing = System.Reflection.Missing.Value;
                    oField = System.Reflection.Missing.Value;
                    odoc.Application.Selection.Delete(ref oMissing,
                        ref oField);
                }

                // Using the Fields object of the Document. Use the Add(Range, 
                // Type, Text, PreserveFormatting) = The parameters for this 
                // method are:
                // Range = Selection.Range Type = wdFieldDocProperty, Text = the name  
                // of the property, preservation of the formatting = false
                Fields oFields = odoc.Fields;
                Range oRange = odoc.Application.Selection.Range;
                oField = WdFieldType.wdFieldDocProperty;
                oMissing = propertyname;
                object oFalse = false;
                oFields.Add(oRange, ref oField, ref oMissing, ref oFalse);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
        }
}
