namespace AlteTor.Client.Office
{
    using System;
    using Microsoft.Office.Interop.Excel;
    using System.Xml;
    using System.Xml.Serialization;
    using Core = Microsoft.Office.Core;
    using System.Linq;

    /// <summary>
    /// Class to manage PivotTable Layout Save/Restore and Layout Fancification
    /// </summary>
    /// <hideinheritance/>
    /// <mapping>old PivotLayout class</mapping>
    public class PivotConfig
    {

        /// <summary>
        /// Serialize a pivot table layout to XML, and save it to a custom XML part on the workbook
        /// </summary>
        /// <param name="pv">instance of Excelinterop.PivotTable</param>
        /// <param name="layoutName"></param>
        public void SaveLayout(PivotTable pv, string layoutName)
        {
            Workbook wb = pv.Parent.Parent;
            object prop;
            string propSlot = "DPT_Layouts";
            Core.DocumentProperties props = wb.CustomDocumentProperties;
            XmlDocument xmlLayout = new XmlDocument();

            Core.CustomXMLParts oXmlParts = wb.CustomXMLParts;
            Core.CustomXMLPart oXmlPart = null;
            if (props.TryGetValue(propSlot, out prop))
            {
                oXmlPart = oXmlParts.SelectByID(prop.ToString());
                xmlLayout.LoadXml(oXmlPart.XML);
            }
            else
                xmlLayout.LoadXml("<layouts/>");

            // create the new layout
            XmlDocument xmlnewLayout = this.LayoutXml(pv, layoutName);

            // add this layout the loaded XML
            string conName=string.Empty;
            conName = pv.PivotCache().WorkbookConnection.Name;
            // find the connection element witht the name.  Create if not found
            XmlElement connection = xmlLayout.SelectSingleNode(string.Format("//connection[@name='{0}']", conName)) as XmlElement;
            if (connection == null)
            {
                connection = xmlLayout.CreateElement("connection");
                connection.SetAttribute("name", conName);
                xmlLayout.DocumentElement.AppendChild(connection);
            }
            // find this layout exist on the connection element
            XmlElement layout = connection.SelectSingleNode(string.Format("layout[@name='{0}']", layoutName)) as XmlElement;
            if (layout != null)
                connection.RemoveChild(layout);

            layout = xmlLayout.CreateElement("layout");
            layout.InnerXml = xmlnewLayout.DocumentElement.InnerXml;
            layout.SetAttribute("name", layoutName);
            connection.AppendChild(layout);

            // there isn't any switch off part customisation
            if (oXmlPart != null)
                oXmlPart.Delete();
            oXmlPart = oXmlParts.Add(xmlLayout.InnerXml);
            prop = oXmlPart.Id;
            props.SetValue(propSlot, prop);

        }
        /// <summary>
        /// Serialise a layout
        /// </summary>
        /// <param name="pv"></param>
        /// <param name="layoutName"></param>
        /// <returns></returns>
        public XmlDocument LayoutXml(PivotTable pv, string layoutName)
        {
            XmlDocument xmlLayout = new XmlDocument();
            xmlLayout.LoadXml("<layout><pv><pageFields/><rowFields/><colFields/><dataFields/></pv></layout>");
            // page fields
            XmlElement elFlds = xmlLayout.SelectSingleNode("//pageFields") as XmlElement;
            foreach (dynamic fld in pv.get_PageFields())
            {
                PivotField pf = fld;
                XmlElement el = xmlLayout.CreateElement("pageField");
                el.SetAttribute("name", pf.Name);
                el.SetAttribute("sourceName", pf.SourceName);
                el.SetAttribute("CurrentPage", pf.CurrentPage);
                el.SetAttribute("AutoSortOrder", pf.AutoSortOrder.ToString());
                el.SetAttribute("AutoSortField", pf.AutoSortField);
                elFlds.AppendChild(el);
            }
            elFlds = xmlLayout.SelectSingleNode("//rowFields") as XmlElement;
            foreach (dynamic fld in pv.get_RowFields())
            {
                PivotField pf = fld;
                XmlElement el = xmlLayout.CreateElement("rowField");
                this.fieldElement(el, pf);

                elFlds.AppendChild(el);
            }

            elFlds = xmlLayout.SelectSingleNode("//colFields") as XmlElement;
            foreach (dynamic pivFld in pv.get_ColumnFields())
            {
                PivotField pf = pivFld;
                XmlElement el = xmlLayout.CreateElement("colField");
                this.fieldElement(el, pf);
                elFlds.AppendChild(el);
            }

            elFlds = xmlLayout.SelectSingleNode("//dataFields") as XmlElement;
            foreach (dynamic fld in pv.get_DataFields())
            {
                PivotField pf = fld;

                XmlElement el = xmlLayout.CreateElement("dataField");
                this.fieldElement(el, pf);
                el.SetAttribute("Caption", pf.Caption);
                el.SetAttribute("Function", pf.Function.ToString());
                el.SetAttribute("NumberFormat", pf.NumberFormat);
                el.SetAttribute("Position", pf.Position.ToString());
                el.SetAttribute("Calculation", pf.Calculation.ToString());
                switch (pf.Calculation)
                {
                    case XlPivotFieldCalculation.xlDifferenceFrom:
                    case XlPivotFieldCalculation.xlPercentOf:
                    case XlPivotFieldCalculation.xlPercentDifferenceFrom:
                        el.SetAttribute("BaseField", pf.BaseField);
                        el.SetAttribute("BaseItem", pf.BaseItem);
                        break;
                    case XlPivotFieldCalculation.xlRunningTotal:
                        el.SetAttribute("BaseField", pf.BaseField);
                        break;
                    default:
                        break;
                }

                elFlds.AppendChild(el);
            }

            

            elFlds = xmlLayout.SelectSingleNode("//pv") as XmlElement;
            if (pv.RowGrand)
                elFlds.SetAttribute("RowGrand", "1");
            if (pv.ColumnGrand)
                elFlds.SetAttribute("ColumnGrand", "1");

            elFlds = xmlLayout.SelectSingleNode("//layout") as XmlElement;
            elFlds.SetAttribute("name", layoutName);

            elFlds.SetAttribute("connection", pv.PivotCache().WorkbookConnection.Name);

            return xmlLayout;
        }
    

        /// <summary>
        /// Fill in an XML element with information about a field
        /// </summary>
        /// <param name="fld"></param>
        /// <param name="pf"></param>
        private void fieldElement(XmlElement fld, PivotField pf)
        {
            fld.SetAttribute("name", pf.Name);
            fld.SetAttribute("sourceName", pf.SourceName);
            fld.SetAttribute("Orientation", pf.Orientation.ToString());
            fld.SetAttribute("Position", pf.Position.ToString());
            if (pf.Orientation != XlPivotFieldOrientation.xlDataField && pf.Name != "Values")
            {
                fld.SetAttribute("AutoSortOrder", pf.AutoSortOrder.ToString());
                fld.SetAttribute("AutoSortField", pf.AutoSortField);
                fld.SetAttribute("layoutForm", pf.LayoutForm.ToString());
                fld.SetAttribute("layoutBlankLine", pf.LayoutBlankLine ? "1" : "0");
                var sub = pf.Subtotals; // returns an array of boolean
                string subTot = string.Empty;
                if (sub.GetType().IsArray)
                {
                    foreach(bool sf in sub)
                    {
                        subTot += sf ? "1" : "0";
                    }
                    fld.SetAttribute("subTotals", subTot);
                }
            }

        }

        /// <summary>
        /// After unpivot has digested the old XML, the pivot table is reduced to having one Row field
        /// Produce from this the same table style and layout as the original pivot
        /// </summary>
        public void FlattenPivot(PivotTable pv)
        {
            try
            {
                pv.Application.ScreenUpdating = false;
                // there will be only one row field.  Remove its subtotals
                foreach (dynamic rf in pv.get_RowFields())
                {

                    PivotField pf = rf;
                    try
                    {
                        // switching the first subtotal on and then off
                        // removes all subtotals of this field
                        pf.Subtotals[1] = true;
                        pf.Subtotals[1] = false;
                    }
                    catch
                    {
                        // Don't know why but a gerneric bind here throws errors
                        // this try catch blocks when there has been no pivot files  added

                    }

                }
                foreach (dynamic cf in pv.get_ColumnFields())
                {
                    PivotField pf = cf;

                    try
                    {
                        pf.Subtotals[1] = true;
                        pf.Subtotals[1] = false;
                    }
                    catch
                    {
                        // Don't know why but a gerneric bind here throws errors
                        // this try catch blocks when there has been no pivot files  added

                    }
                }
                // Change to tabular
                pv.RowAxisLayout(XlLayoutRowType.xlTabularRow);
                // Set the default for new fields added to the pivot to Tabular
                pv.LayoutRowDefault = XlLayoutRowType.xlTabularRow;
                // don't show Grand Totals       
                pv.RowGrand = false;
                pv.ColumnGrand = false;
                // display the field header captions   
                pv.DisplayFieldCaptions = true;
                pv.Application.CalculateFullRebuild();
                this.ApplyCellStyles(pv);
            }
            finally
            {
                pv.Application.ScreenUpdating = true;
            }
                


        }


        /// <summary>
        /// new Pivot is attached to sheet provided by template - not deleted like upivot.
        /// look at removing outer borders.
        /// </summary>
        /// <param name="pv"></param>
        public void Simplify(PivotTable pv)
        {
            try
            {
                pv.Application.ScreenUpdating = false;
                Worksheet pvSheet = pv.Parent as Worksheet;
                if (pvSheet != null && pvSheet == pvSheet.Application.ActiveSheet)
                {
                    pvSheet.Application.ActiveWindow.DisplayGridlines = false;
                }


                // don't show the field header captions
                pv.DisplayFieldCaptions = false;

                // get rid of the drill indicators
                pv.ShowDrillIndicators = false;

                pv.RowAxisLayout(XlLayoutRowType.xlCompactRow);


                this.ApplyCellStyles(pv);
                pv.Application.CalculateFullRebuild();
            }
            finally
            {
                pv.Application.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Apply a set of xlstyles to the pivot table
        /// </summary>
        /// <param name="pv"></param>
        /// <remarks>
        /// The styles may have been previously applied as tags (by the application).
        /// This method allows the application to be built UpPivot methods which will 
        /// build up the table and its formatting, and will also preserve the changes
        /// in the pivot caches
        /// </remarks>
        public void ApplyCellStyles(PivotTable pv)
        {
            // clear out the formatting of the data cells, because it might conflict
            // with the following
            PivotField fld = null;
            
            foreach (dynamic fa in pv.get_DataFields())
            {
                PivotField pf = fa;
                pf.safeDataRange().Interior.ColorIndex = XlColorIndex.xlColorIndexNone;
            }


            if (pv.Tag.Length == 0)
                return;
            Workbook wb = pv.Parent.Parent;
            XmlDocument xmlStyles = new XmlDocument();
            xmlStyles.LoadXml(pv.Tag);
            if (xmlStyles.OuterXml.Length == 0)
                return;

            XmlElement el = xmlStyles.SelectSingleNode("//styles") as XmlElement;
            if (el == null)
                return;

            foreach (XmlElement stl in el.ChildNodes)
            {
                string styleType = stl.Name;
                int pos = Convert.ToInt32(stl.GetAttribute("p"));
                switch (styleType)
                {
                    case "c":
                        fld = pv.get_ColumnFields(pos);
                        break;
                    case "r":
                        fld = pv.get_RowFields(pos);
                        break;
                }
                string styleName = stl.GetAttribute("h");
                Style sty =null;
                Range rng = null;
                if (styleName.Length > 0)
                {
                    sty = wb.Styles[styleName];
                    if (sty != null)
                    { 
                        rng = fld.safeDataRange();
                        rng.Style = sty;
                    }
                }

            }

        }
    }
}
