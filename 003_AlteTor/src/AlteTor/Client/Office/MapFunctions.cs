using AlteTor.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using system = System;
using Excel = Microsoft.Office.Interop.Excel;
namespace AlteTor.Client.Office
{
    [System.Runtime.InteropServices.ProgId("DPT.MapFunctions")]
    [System.Runtime.InteropServices.Guid("AC181726-8F53-4893-B875-0469D8B6076B")]
    [System.Runtime.InteropServices.ClassInterface
    (System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class MapFunctions : AddinExpress.MSO.ADXExcelAddinModule
    {
        public MapFunctions()
        {
            InitializeComponent();
                      
        }
        #region Component Designer generated code
        /// <summary>
        /// Required by designer
        /// </summary>
        private void InitializeComponent()
        {
           
        }
        /// Register this AddinModule in Excel Add-Ins,
        /// call it manually only if you know what you are doing
        [System.Runtime.InteropServices.ComRegisterFunction]
        public static void AddinRegister(System.Type t)
        {
            AddinExpress.MSO.ADXExcelAddinModule.ADXExcelAddinRegister(t);
        }

        /// Unregister this AddinModule,
        /// call it manually only if you know what you are doing
        [System.Runtime.InteropServices.ComUnregisterFunction]
        public static void AddinUnregister(System.Type t)
        {
            AddinExpress.MSO.ADXExcelAddinModule.ADXExcelAddinUnregister(t);
        }

        #endregion


#region Custom Worksheet Function( mapPivotData) 
/// <summary>
/// Maps a pivot table and outputs it as a AlteTor format data string fror use later as the <Data> element in a MapDefinition
/// </summary>
/// <param name="ValueFieldName">Name of the value field to map</param>
/// <param name="pivottable">any cell in the Pivot table being mapped</param>
/// <param name="CountryFieldName">Name of the field representing the country - if this is omitted, the entire pivot can be mapped at continent level</param>
/// <param name="DistrictFieldName">Name of the field representing the district - if this is omitted, countries are mapped</param>
/// <param name="f1">Optional first filter field</param>
/// <param name="i1">Item corresponding to f1. Only items in this list are included in the map. Omit to include all</param>
/// <param name="f2">second filter field etc, up to 8</param>
/// <param name="i2">second filter item etc</param>
/// <param name="f3">3rd filter field - optional</param>
/// <param name="i3">3rd filter item</param>
/// <param name="f4">4th filter field - optional</param>
/// <param name="i4">4th filter item</param>
/// <param name="f5">5th filter field - optional</param>
/// <param name="i5">5th filter item</param>
/// <param name="f6">6th filter field - optional</param>
/// <param name="i6">6th filter item</param>
/// <param name="f7">7th filter field - optional</param>
/// <param name="i7">7th filter item</param>
/// <param name="f8">8th filter field - optional</param>
/// <param name="i8">8th filter item</param>
/// <returns>string containing XML as the <Data> element of a Map Definition</returns>
        public string mapPivotData(string ValueFieldName, Excel.Range pivottable, bool IgnoreZero = false, 
            string CountryFieldName = "countryCode", string DistrictFieldName = "", 
            string f1 = "", object i1 = null, string f2 = "", object i2 = null
            , string f3 = ""
            , object i3 = null
            , string f4 = ""
            , object i4 = null
            , string f5 = ""
            , object i5 = null
            , string f6 = ""
            , object i6 = null
            , string f7 = ""
            , object i7 = null
            , string f8 = ""
            , object i8 = null)
        {
            string xml = "<Data/>";
            Excel.PivotTable pt = pivottable.PivotTable;
            if (pt == null) return xml;
            Excel.PivotField pcountry = CountryFieldName == string.Empty ? null : pt.PivotFields(CountryFieldName);
            Excel.PivotField pdistrict = DistrictFieldName == string.Empty ? null : pt.PivotFields(DistrictFieldName);
            StringBuilder dataset = new StringBuilder();

            PivotMiner pm = new PivotMiner();
            string countrystr = string.Empty;
            string districtstr = string.Empty;
            double val = 0;
            if (pcountry == null)
            {
                // map at continent level: the whole pivot table, within the filters
                val = Convert.ToDouble(pm.pvSum(ValueFieldName, pt, f1, i1, f2, i2, f3, i3, f4, i4, f5, i5, f6, i6, f7, i7, f8, i8));
                if (val != 0 || !IgnoreZero) dataset.Append(string.Format(CultureInfo.InvariantCulture, "<v>{0}</v>", val));
            }
            else if (DistrictFieldName == string.Empty)
            {
                // map at Country level
                foreach (Excel.PivotItem i in pcountry.PivotItems())
                {
                    object oval =  pm.pvSum(ValueFieldName, pt, CountryFieldName, i.Name
                        , f1, i1, f2, i2, f3, i3, f4, i4,  f5, i5, f6, i6, f7, i7, f8, i8 
                        , string.Empty, null);
                    if (oval != null)
                    {
                        val = Convert.ToDouble(oval);
                        countrystr = string.Format(" c=\"{0}\"", i.Name);
                        if (val != 0 || !IgnoreZero) dataset.Append(string.Format(CultureInfo.InvariantCulture, "<v{0}{1}>{2}</v>", countrystr, districtstr, val));
                    }
                }
            }
            else
            {
                // map at code or district level
                foreach (Excel.PivotItem i in pcountry.PivotItems())
                {
                    foreach (Excel.PivotItem j in pdistrict.PivotItems())
                    {
                        object oval = pm.pvSum(ValueFieldName, pt, CountryFieldName, i.Name, f1, i1, f2, i2
                        , DistrictFieldName, j.Name, f3, i3, f4, i4, f5, i5, f6, i6, f7, i7, f8, i8);
                        if (oval != null)
                        {
                            val = Convert.ToDouble(oval);
                            countrystr = string.Format(" c=\"{0}\"", i.Name);
                            districtstr = string.Format(" d=\"{0}\"", j.Name);
                            if (val != 0 || !IgnoreZero) dataset.Append(string.Format(CultureInfo.InvariantCulture, "<v{0}{1}>{2}</v>", countrystr, districtstr, val));
                        }
                    }
                }
            }

            return String.Format("<Data>{0}</Data>", dataset.ToString());
            
        }
#endregion
#region Custom Worksheet Function( mapListData) 
        /// <summary>
        /// Returns the data portion of a placemaker map from a List (ListObject in Excel)
        /// </summary>
        /// <param name="list">The range containg the list</param>
        /// <param name="ValueColumnName">Name of the coluns in the list containing the data</param> 
        /// <param name="CountryColumnName">Name of the coluns in the list containing the country - if omitted, this is a continent level map</param>
        /// <param name="DistrictColumnName">Name of the coluns in the list containing the district - if omitted, this is a country level map</param>
        /// <param name="TextColumnname">optional name of the columns containing the annotation to be applied to the country or district location in the map</param>
        /// <param name="IgnoreZero">Ignore values that are zero - useful when mapping those polygons where the total value of the polygon determines the colormap rule</param>
        /// <returns>Data element of the map</returns>
        public string mapListData(Excel.Range list, string ValueColumnName, string CountryColumnName = ""
            , string DistrictColumnName = "", string TextColumnName = "", bool IgnoreZero = false)
        {
            string xml = "<Data/>";
            Excel.ListObject lo = list.ListObject;
            if (lo == null) return xml;
            int valcol = lo.ListColumns[ValueColumnName].Index;
            int ctrycol = CountryColumnName == string.Empty ? 0 : lo.ListColumns[CountryColumnName].Index;
            int dictcol = DistrictColumnName == string.Empty ? 0 : lo.ListColumns[DistrictColumnName].Index;
            int textcol = TextColumnName == string.Empty ? 0 : lo.ListColumns[TextColumnName].Index;
            Excel.Range colrange = lo.DataBodyRange;
            if (colrange == null) return xml;
            StringBuilder dataset = new StringBuilder();
            foreach (Excel.Range r in colrange.Rows)
            {
                string countrystr = string.Empty;
                string districtstr = string.Empty;
                Excel.Range c1 = r.Cells[1, valcol];

                double v = Convert.ToDouble(r.Cells[1, valcol].Value);
                if (ctrycol > 0) countrystr = string.Format(" c=\"{0}\"", (string)r.Cells[1, ctrycol].Value);
                if (dictcol > 0) districtstr = string.Format(" d=\"{0}\"", (string)r.Cells[1, dictcol].Value);
                string textstr = textcol > 0 ? System.Security.SecurityElement.Escape(Convert.ToString(r.Cells[1, textcol].Value)) : string.Empty;
                if (textstr != null && textstr != string.Empty) textstr = string.Format(" t=\"{0}\"", textstr);
                if (v!= 0 || !IgnoreZero)dataset.Append(string.Format(CultureInfo.InvariantCulture, "<v{0}{1}{2}>{3}</v>", countrystr, districtstr, textstr, v));    

            }

            
            return String.Format("<Data>{0}</Data>", dataset.ToString());
        }
#endregion
#region Custom Worksheet Function( mapVlookupColor) 
        /// <summary>
        /// Maps two 0r three columns of a data range from VLOOKUP to create a Colormap element for a range of places
        /// </summary>
        /// <param name="r">Input range of data. This may be multiple columns</param>        
        /// <param name="ColorColumn">Column number containing the data for the Color (see notes below)</param>
        /// <param name="CountryColumn">If the range contains a country column, enter the column number. Zero means the entire map is at continent level</param>
        /// <param name="DistrictColumn">If the range contains a district column, enter the column number. Zero means the entire map is at country level</param>
        /// <returns>Value of the map</returns>
        /// <remarks>
        /// The data for the colormap can be specified in one of two ways
        /// (1) As text - that is a single hex value for the RGB of the colour, (for example 255,102,00 is orange)
        /// or as a cell automatic colour. (This is pre AD5 and set with Format/Cells/Fill colour)
        /// This function checks for both cases - when it is the RGB value of a colour, the interior colour of the excel range is converted to its html value
        /// </remarks>
        public string mapVlookupColor(Excel.Range r, int ColorColumn, int CountryColumn = 0, int DistrictColumn = 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.Clear();
            string countryXml = string.Empty;
            string districtXml = string.Empty;
            string color = string.Empty;

            for (int i = 1; i <= r.Rows.Count; i++)
            {
                if (CountryColumn > 0) countryXml = string.Format(" c=\"{0}\"", (string)((Excel.Range)r[i, CountryColumn]).Value);
                if (DistrictColumn > 0) districtXml = string.Format(" d=\"{0}\"", (string)((Excel.Range)r[i, DistrictColumn]).Value);
                if (ColorColumn > 0)
                {
                        color = string.Empty;
                    Excel.Range c = (Excel.Range)r[i, ColorColumn];
                        object dv = c.Value;
                        if (dv == null)
                        {
                            if (c.Interior.Color != null)
                            {
                                // get the automatically assigned color
                                System.Drawing.Color cl = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(c.Interior.Color));
                                string htmlcolor = System.Drawing.ColorTranslator.ToHtml(cl);
                                if (!cl.Equals(System.Drawing.Color.White)) color = htmlcolor;

                            }
                        }
                        else color = dv.ToString();
                }
                if (color != string.Empty) sb.Append(string.Format("<v{0}{1}>{2}</v>", countryXml, districtXml, color));
            }
            return string.Format("<ColorMap>{0}</ColorMap>", sb.ToString());
        }
        #endregion
#region Custom Worksheet Function( mapVLookupData) 
        /// <summary>
        /// Maps two 0r three columns of a data range from VLOOKUP to create a Data element for a range of places
        /// </summary>
        /// <param name="r">Input range of data. This may be multiple columns</param>
        /// <param name="ValueColumn">Column number in this range containing the data value</param>
        /// <param name="CountryColumn">If the range contains a country column, enter the column number. Zero means the entire map is at continent level
        ///  </param>
        /// <param name="DistrictColumn">If the range contains a district column, enter the column number. Zero means the entire map is at country level
        /// </param>
        /// <returns>Valu of the data element.</returns>
        /// <remarks>Note that map data expects country or naem in the form of 2 character ISO country codes, and place names in the USA are abbreviated</remarks>
        public string mapVLookupData(Excel.Range r, int ValueColumn, int CountryColumn = 0, int DistrictColumn = 0, int TextColumn = 0, bool IgnoreZero = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.Clear();
            string valueXml = string.Empty;
            string countryXml = string.Empty;
            string districtXml = string.Empty;
            string textXml = string.Empty;
            for (int i = 1; i <= r.Rows.Count; i++)
            {
                double val = Convert.ToDouble(r[i, ValueColumn].Value);
                if (CountryColumn > 0) countryXml = string.Format(" c=\"{0}\"", (string)r[i, CountryColumn].Value);
                if (DistrictColumn > 0) districtXml = string.Format(" d=\"{0}\"", (string)r[i, DistrictColumn].Value);
                if (TextColumn > 0)
                {
                    textXml = System.Security.SecurityElement.Escape(Convert.ToString(r[i, TextColumn].Value));
                    if (textXml != null && textXml != string.Empty) textXml = string.Format(" t=\"{0}\"", textXml);
                }
                if (val != 0 || !IgnoreZero) sb.Append(string.Format(CultureInfo.InvariantCulture, "<v{0}{1}{2}>{3}</v>", countryXml, districtXml,  textXml,  val));
            }
            return string.Format("<Data>{0}</Data>", sb.ToString());
        }
        #endregion
#region Custom Worksheet Function( mapData) 
        /// <summary>
        /// Takes a range and returns it as a Data element for a map. It works under the assumption that the range has two columns: a country code range (column A) and a range of values
        /// </summary>
        /// <param name="o">Column A = country code, 
        /// Column B = value</param>
        /// <returns>XML containing the exctraced data</returns>
        public string mapData(object o)
        {
            if (o is Excel.Range)
            {
                Excel.Range r = o as Excel.Range;
                StringBuilder sb = new StringBuilder();
                sb.Clear();
                for (int i = 1; i <= r.Rows.Count; i++)
                {
                    double val = Convert.ToDouble(r[i, 2].Value);

                    string cntry = (string)r[i, 1].Value;
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "<v c=\"{0}\">{1}</v>", cntry, val));
                }
                return string.Format("<Data>{0}</Data>", sb.ToString());

            }
            else return "<Data/>";
        }
        #endregion



#region Custom Worksheet Function( CountryFilter, scope=COUNTRY) 
/// <summary>
/// Defines a country (or set of countries) to be mapped
///
/// </summary>       
/// <param name="country">Either a country code, or a pipe delimited list of country codes, or a range of cells, where each cell contains a country code or a pipe delimited list of codes
/// </param>
/// <param name="continent">A pre-defined group of countries at continent level. Note that country and countrylistcode have higher precedence</param>
/// <param name="countrylistcode">A pre-defined list of countries as a unique code for the list</param>
/// <param name="borders">If country to be highlighted is specified, shows the color of a border around the map</param>
/// <returns>the xml to be added to the CountryLayer definition</returns>    
        /// <remarks>One of country, continent, or countrylistcode must be present</remarks>
        private system.Xml.XmlElement countrycodelist(system.Xml.XmlElement xcodes, string country)
        {
            string[] s = country.Split('|');

            foreach (string ss in s)
            {
                if (ss != string.Empty)
                {
                    system.Xml.XmlElement xc = xcodes.OwnerDocument.CreateElement("C");
                    xc.SetAttribute("i", ss);
                    xcodes.AppendChild(xc);
                }
            }
            return xcodes;
        }

        private system.Xml.XmlElement countrycodelist(system.Xml.XmlElement xcodes, Excel.Range r)
        {
            foreach (Excel.Range r1 in r.Cells)
            {
                if (r1.Value != null)
                {
                    xcodes = countrycodelist(xcodes, r1.Value.ToString());
                }
            }
            return xcodes;
        }

        public string CountryFilter(object countries = null, string continent = "", string countrylistcode = "" , string borders = "")
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder borderstr = new StringBuilder();
            system.Xml.XmlDocument xCountryFilter = new system.Xml.XmlDocument();
            xCountryFilter.LoadXml("<CountryFilter/>");
            if (continent != string.Empty) xCountryFilter.DocumentElement.SetAttribute("Continent", continent);
            if (countrylistcode != string.Empty) xCountryFilter.DocumentElement.SetAttribute("CountryListCode", countrylistcode);
            if (borders != string.Empty) xCountryFilter.DocumentElement.SetAttribute("Borders", borders);
            
            if (countries != null)
            {
                system.Xml.XmlElement xcodes = xCountryFilter.CreateElement("Codes");
                if (countries is Excel.Range) xcodes = countrycodelist(xcodes, countries as Excel.Range);               
                else 
                {
                    if (countries is string) xcodes = countrycodelist(xcodes, countries.ToString());
                }
                if (xcodes.ChildNodes.Count > 0) xCountryFilter.DocumentElement.AppendChild(xcodes);
            
            }
            return xCountryFilter.OuterXml;
         }
#endregion
#region Custom Worksheet Function( PlacesFilter) 
        /// <summary>
        /// Defines a filter to be applied to the PlacesLayer
        /// </summary>
        /// <param name="adminlevel">Filter name places to a given Admin0 (country)Admin1 (state)etc etc</param>
        /// <param name="maxdepth">Show Name Places down to the given depth. Depth in this case is a value between 0 and 7 which corresponds to 1/64, 1/32, 1/16, 1/8, 1/4, 1/2, deg and 2 deg.</param>
        /// <returns>xml to form the Countrylayer section of a map definition</returns>
        public string PlacesFilter(int adminlevel = -1, int maxdepth = -1)
        {
            return
            string.Format("<placesFilter admin=\"{0}\" depth=\"{1}\"/>"
            , adminlevel == -1 ? "" : adminlevel.ToString(), maxdepth == -1 ? "" : maxdepth.ToString());
          
        }
#endregion
#region Custom Worksheet Function( CountryLayer) 
        /// <summary>
        /// Defines the CountryLayer element of a MapDefinition
        /// </summary>
        /// <param name="visible">Is the Data layer visible (ie shown)</param>
        /// <param name="alpha">a nummber between 0 (invisible) and 100 (no transparency)</param>
        /// <param name="countryfilter">xml string from CountryFilter functions</param>
        /// <param name="data">xml string from mapData function</param>
        /// <param name="labels">xml string from LayerLabels function</param>
        /// <param name="defaultshapesettings">xml string from LayerDefaultShape function</param>
        /// <param name="colorrule">xml from colocMap function</param>
        /// <returns>xml to form the Countrylayer section of a map definition</returns>
        public string CountryLayer(bool visible, int alpha, string countryfilter = "",
            string data = "",
            string labels = "",
            string defaultshapesettings = "",
            string colorrule = "")
        {
            return polygonLayerShow("Country", visible, alpha, countryfilter, data, labels, defaultshapesettings, colorrule);
        }
#endregion
#region Custom Worksheet Function( DistrictLayer) 
        /// <summary>
        /// Defines the DistrictLayer element of a MapDefinition
        /// </summary>
        /// <param name="visible">Is the Data layer visible (ie shown)</param>
        /// <param name="alpha">a nummber between 0 (invisible) and 100 (no transparency)</param>
        /// <param name="countryfilter">xml string from CountryFilter functions</param>
        /// <param name="data">xml string from mapData function</param>
        /// <param name="labels">xml string from LayerLabels function</param>
        /// <param name="defaultshapesettings">xml string from LayerDefaultShape function</param>
        /// <param name="colorrule">xml from colocMap function</param>
        /// <returns>xml to form the DistrictLayer section of a map definition</returns>
        public string DistrictLayer(bool visible, int alpha, string countryfilter = "",
           string data = "",
           string labels = "",
           string defaultshapesettings = "",
           string colorrule = "")
        {
            return polygonLayer("District", visible, alpha, countryfilter, data, labels, defaultshapesettings, colorrule);

        }
#endregion
#region Custom Worksheet Function( TileLayer) 
/// <summary>
/// Defines the TileLayer element of a MapDefinition
/// </summary>
        public string TileLayer(bool visible, int alpha = 25, string tiletype = "Aerial")
        {
            if (!visible) return "<TileLayer visible=\"false\"/>";
            else return string.Format("<TileLayer visible=\"true\" alpha=\"{0}\" tileType=\"{1}\"/>",alpha, tiletype);
        }
#endregion
#region Custom Worksheet Function( placesVLookupData) 
        /// <summary>
        /// Maps two 0r three columns of a data range from VLOOKUP to create a Places element for a range of named places
        /// </summary>
        /// <param name="r">Input range of data. This may be multiple columns</param>
        /// <param name="PlaceColumn">Column number in range containing the place name</param>
        /// <param name="CountryColumn">If the range contains a country column, enter the column number. Zero means the entire map is at continent level</param>
        /// <param name="DistrictColumn">If the range contains a district column, enter the column number. Zero means the entire map is at country level</param>
        /// <param name="IgnoreZero">Ignore values that are zero - useful when mapping those polygons where the total value of the polygon determines the colormap rule</param>
        /// <returns>Value of the Palces element</returns>
        public string placesVLookupData(Excel.Range r, int PlaceColumn
            , int CountryColumn = 0, int DistrictColumn = 0, int ValueColumn = 0, int TextColumn = 0, bool IgnoreZero = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.Clear();
            string valueXml = string.Empty;
            string countryXml = string.Empty;
            string districtXml = string.Empty;
            string textXml = string.Empty;
            string valstr = string.Empty;
            
            for (int i = 1; i <= r.Rows.Count; i++)
            {
                string placename = System.Security.SecurityElement.Escape(Convert.ToString(r[i, PlaceColumn].Value));
                if (ValueColumn > 0)
                {
                    valstr = Convert.ToString(r[i, ValueColumn].Value);
                }
                if (CountryColumn > 0) countryXml = string.Format(" c=\"{0}\"", (string)r[i, CountryColumn].Value);
                if (DistrictColumn > 0) districtXml = string.Format(" d=\"{0}\"", (string)r[i, DistrictColumn].Value);
                if (TextColumn > 0)
                {
                    textXml = System.Security.SecurityElement.Escape(Convert.ToString(r[i, TextColumn].Value));
                    if (textXml != null && textXml != string.Empty) textXml = string.Format(" t=\"{0}\"", textXml);
                }
                if (placename != null && placename != string.Empty)
                {
                    

                    if (valstr != null && valstr != string.Empty)
                    {
                        double val = Convert.ToDouble(valstr);
                        if (val != 0 || !IgnoreZero) sb.Append(string.Format(CultureInfo.InvariantCulture, "<P n=\"{3}\" {0}{1}{2}>{4}</P>"
                            , countryXml, districtXml, textXml, placename, val));
                        else sb.Append(string.Format("<P n=\"{3}\" {0}{1}{2}/>"
                            , countryXml, districtXml, textXml, placename));
                    }
                    else
                    {
                        sb.Append(string.Format("<P n=\"{3}\" {0}{1}{2}/>", countryXml, districtXml, textXml, placename));
                    }
                }
            }
            return string.Format("<Places>{0}</Places>", sb.ToString());
        }
#endregion

#region Custom Worksheet Function( PlacesLayer) 
        /// <summary>
        /// Defines the PlacesLayer element of a Map Definition
        /// </summary>
        /// <param name="visible">Is the Data layer visible (ie shown)</param>
        /// <param name="countryfilter">xml string from CountryFilter function with scope = PLACE</param>
        /// <param name="placenames">xml from placesVLookupdata OR country and centroid</param>
        /// <param name="capitallevel">0 = only show capitals, 1 = only show non capitals, omit = show all</param>
        /// <returns>xml to form the Pplaceslayer section of a map definition</returns>
        public string PlacesLayer(bool visible, string countryfilter = "",
            string placenames = "",
            string capitallevel = "",
            string scaledepth = "")
        {
            if (!visible) return "<PlacesLayer visible=\"false\"/>";
            else
            {
                string capital = string.Empty;
                
                switch (capitallevel)
                {
                    case "0":
                        capital = " Capital=\"0\"";
                        break;
                    case "1":
                        capital = " Capital=\"1\"";
                        break;
                    default:
                        capital = "";
                        break;


                }
                Int32 int32Depth;
                string depth = string.Empty;
                if (Int32.TryParse(scaledepth, out int32Depth))
                {
                    depth = string.Format("Depth=\"{0}\"", scaledepth);
                }
                return
                    string.Format(
                    "<PlacesLayer visible=\"{0}\" {3}{4}>{1}{2}</PlacesLayer>"
                    , visible ? "true" : "false", countryfilter, placenames, depth, capital);

            }
        }
#endregion
#region Custom Worksheet Function( BoundingBoxLayer) 
        /// <summary>
        /// Defines the BoundingBoxLayer element of a Map Definition
        /// </summary>
        /// <param name="visible">Is the Data layer visible (ie shown)</param>
        /// <param name="alpha">a nummber between 0 (invisible) and 100 (no transparency)</param>
        /// <param name="countryfilter">xml string from CountryFilter functions</param>
        /// <param name="defaultshapesettings">xml string from LayerDefaultShape function</param>
        /// <returns>xml to form the BoundingBox section of a map definition</returns>
        public string BoundingBoxLayer(bool visible, int alpha = 0, string countryfilter = "", string defaultshapesettings = "")
        {
            return polygonLayer("BoundingBox", visible, alpha, countryfilter,defaultshapesettings);

        }
#endregion
#region Custom Worksheet Function( CountryHighlightLayer) 
        /// <summary>
        /// Defines the CountryHighlight element of a Map Definition
        /// </summary>
        /// <param name="visible">Is the Data layer visible (ie shown)</param>
        /// <param name="alpha">a nummber between 0 (invisible) and 100 (no transparency)</param>
        /// <param name="countryfilter">xml string from CountryFilter functions</param>
        ///<param name="defaultshapesettings">xml string from LayerDefaultShape function</param>
        /// <returns>xml to form the CountryHighlight section of a map definition</returns>
        public string CountryHighlightLayer(bool visible, int alpha = 0, string countryfilter = "", string defaultshapesettings = "", string colormap = "")
        {
            return polygonLayer("CountryHighlight", visible, alpha, countryfilter, defaultshapesettings, colormap);

        }
#endregion

#region Custom Worksheet Function( FrameLayer) 

        public string FrameLayer(string countryfilter = "")
        {
            if (countryfilter == string.Empty) return string.Empty;
            else return string.Format("<FrameLayer>{0}</FrameLayer>", countryfilter);
        }
#endregion
        
        private string polygonLayer(string name, bool visible, int alpha,  string countryfilter,  string defaultshapesettings)
        {
            return polygonLayer(name, visible, alpha, countryfilter, "", "", defaultshapesettings, "");
        }
        private string polygonLayer(string name, bool visible, int alpha, string countryfilter, string defaultshapesettings, string colormap)
        {
            return polygonLayer(name, visible, alpha, countryfilter, "", "", defaultshapesettings, colormap);

        }
        private string polygonLayer(string name, bool visible, int alpha, string countryfilter
            , string data
            , string labels
            , string defaultshapesettings
            , string colorrule)
        {
            if (!visible) 
                return string.Format("<{0}Layer visible=\"false\"/>", name);
            else return polygonLayerShow(name, visible, alpha, countryfilter,
            data,
            labels,
             defaultshapesettings, 
            colorrule);
        }

        private string polygonLayerShow(string name, bool visible, int alpha, string countryfilter
            , string data
            , string labels
            , string defaultshapesettings
            , string colorrule)
        {
            return
                 
                    string.Format("<{0}Layer visible=\"{7}\" alpha=\"{1}\">{2}{3}{4}{5}{6}</{0}Layer>", name, alpha, countryfilter,
                    data,
                    labels,
                    defaultshapesettings,
                    colorrule, visible.xml());
            
        }
#region Custom Worksheet Function( MapBackground) 


        /// <summary>
        /// Defines the Background element of a MapDefinition
        /// </summary>
        public string MapBackground(Excel.Range r)
        {
            return string.Format("<Background>{0}</Background>", FillInfo(r));
        }
#endregion

#region Custom Worksheet Function( MapProperties) 
        /// <summary>
        /// Shows/Hides the map legend (overlay), colorscale and distancescale
        /// </summary>
        /// <param name="showLegend">set to false to hide the legend (overlay) items</param>
        /// <param name="showColorScale">set to false to hide the color scale</param>
        /// <param name="showDistanceScale">set to false to hide the distance scale (bar and north arrow)</param>
        /// <returns>xml to form the Properties section of a map definition</returns>
        public string MapProperties(bool showLegend = true, bool showColorScale = true, bool showDistanceScale = true)
        {
            return
                string.Format("<Properties showLegend=\"{0}\" showColorScale=\"{1}\" showDistanceScale=\"{2}\" />",
                showLegend.xml(), showColorScale.xml(), showDistanceScale.xml());
           
        }
#endregion


#region Custom Worksheet Function( LayerDefaultShape) 
        /// <summary>
        /// Defines the DefaultShape element of a Data,CountryHighlight, or Boundaing box layer of a MapDefinition
        /// </summary>
        public string LayerDefaultShape(Excel.Range r)
        {
            return string.Format("<DefaultShape>{0}{1}</DefaultShape>", FillInfo(r), BorderInfo(r));
        }

#endregion

#region Custom Worksheet Function( BorderInfo) 
        /// <summary>
        /// Defines the Border element of a DefaultShape.
        /// </summary>
        public string BorderInfo(Excel.Range r)
        {
            Excel.Range r1 = r.Cells[1, 1] as Excel.Range;
            Excel.Borders borders = r1.Borders;
            if (borders == null) return string.Empty;
            Excel.Border b = borders[Excel.XlBordersIndex.xlEdgeTop];
            Excel.XlLineStyle style = (Excel.XlLineStyle)b.LineStyle;
            if (style == Excel.XlLineStyle.xlLineStyleNone) return string.Empty;
            Excel.XlBorderWeight wt = (Excel.XlBorderWeight)b.Weight;
            string bwt = string.Empty;
            string bclr = string.Empty;
            switch (wt)
            {
                case Excel.XlBorderWeight.xlHairline:
                    bwt = "Width=\".2pt\"";
                    break;
                case Excel.XlBorderWeight.xlThin:
                    bwt = "Width=\".5pt\"";
                    break;
                case Excel.XlBorderWeight.xlMedium:
                    bwt = "Width=\"1pt\"";
                    break;
                case Excel.XlBorderWeight.xlThick:
                    bwt = "Width=\"3pt\"";
                    break;
                default:
                    break;
            }
            System.Drawing.Color cl = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(b.Color));
            string htmlcolor = System.Drawing.ColorTranslator.ToHtml(cl);
            bclr = string.Format("Color=\"{0}\"", htmlcolor);
            return string.Format("<Border {0} {1}/>", bwt, bclr);
        }
#endregion

#region Custom Worksheet Function( FillInfoValues) 
        /// <summary>
        /// returns the Fill element for a DefaultShape
        /// </summary>
        public string FillInfoValues(string htmlcolor, int alpha = -1)
        {
            if (alpha == -1) return string.Format("<Fill Color=\"{0}\"/>", htmlcolor);
            else return string.Format("<Fill Color=\"{0}\" Alpha=\"{1}\"/>", htmlcolor, alpha);
        }
#endregion
#region Custom Worksheet Function( FontInfo) 
        /// <summary>
        /// Returns a Font xml element from the input range
        /// </summary>
        /// <param name="r">The range to parse}</param>
        /// <param name="fontfornovalue">Indicates whether a font for noValue country, or a font for standard country.DistrictFont is the same as StandardFont - there is no specific element for this case </param>
        public string FontInfo(Excel.Range r, bool fontfornovalue = false)
        {
            string s = string.Empty;
            if (r.Value != null)
            {
                s = Convert.ToString(r.Value);
                if (s.StartsWith("<Font")) return s;
            }
            Excel.Font f = r.Font;
            string sz = Convert.ToString(f.Size) + "pt";
            System.Drawing.Color cl = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(f.Color));
            string htmlcolor = System.Drawing.ColorTranslator.ToHtml(cl);
            string b = (bool)f.Bold ? "Bold=\"true\"" : "";
            string i = (bool)f.Italic ? "Italic=\"true\"" : "";
            return string.Format("<{0} Name=\"{1}\" Size=\"{2}\" Color=\"{3}\" {4} {5}/>"
                , fontfornovalue ? "NoValueFont" : "Font", f.Name, sz, htmlcolor, b, i);
           

            
        }
#endregion

#region Custom Worksheet Function( FillInfo) 
        /// <summary>
        /// Returns the Fill element to describe the interior and shading of a map shape fill
        /// </summary>
        public string FillInfo(Excel.Range r)
        {
            Excel.Range r1 = r.Cells[1, 1] as Excel.Range;
            string sclr = string.Empty;
            string salpha = string.Empty;
            string sfill = string.Empty;


            System.Drawing.Color cl = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(r1.Interior.Color));
            if (((string)r1.Text) != string.Empty)
            {
                int alpha;
                if (Int32.TryParse(r1.Text.ToString(), out alpha))
                {
                    if (alpha >= 0 && alpha <= 100)
                    {
                        salpha = string.Format("Alpha=\"{0}\"", alpha.ToString());
                    }
                }
            }

            string htmlcolor = System.Drawing.ColorTranslator.ToHtml(cl);
            sclr = String.Format("Color=\"{0}\"", htmlcolor);
            

            sfill = string.Format("<Fill {0} {1}/>", sclr, salpha);
            return sfill;
        }
#endregion

#region Custom Worksheet Function( Colors) 
        /// <summary>
        /// Returns the Colors element which defines the colors and limits in a ColorRule element of a MapDefinition
        /// </summary>
        /// <param name="distributionType">The algorithm for calculating the rules mapping from the data range to the color range: Optimal, Sensible, or Custom</param>
        /// <param name="buckets">The number of color bands between the first and last value in the input range or the number of buckets in the optimal or sensible range. </param>
        /// <param name="palette">The name of the palette to apply</param>
        /// <param name="colors">Optional pre-defined set of colors</param>
        /// <param name="rangeLimits">Optional rangelimits - mandatory with custom distribution</param>
        /// <remarks>Palette, colors and rangeLimits are mutually exclusive methods to define how the colors used for mapping.
        /// Palette is the most common: select from obe of the predefined palettes (WesternCountries, PartsOfTheWorld, NorthAmerica, SouthAmerica etc). 
        /// Colors can be used to define a custom color palette, and refers to a Excel range of cells where the color is specified as an interior color.
        /// Rangelimits can also be used to define a custom color paltete, and refers to an Excel range of cells containing values that define the max value of each color band on the map
        /// </remarks>
        public string Colors(string distributionType = "Optimal"
            , int buckets = 5
            , string palette = ""
            , object colors = null
            , object rangeLimits = null)
        {
            if (palette == string.Empty && colors == null && rangeLimits == null) return string.Empty;
            
            
            List<string> clrs = new List<string>();
            List<string> r = new List<string>();
            Excel.Range rcolors;
            Excel.Range rlimits;

            if (colors != null)
            {
                rcolors = colors as Excel.Range;
                for (int i1 = 1; i1 <= rcolors.Areas.Count; i1++)
                {
                    Excel.Range r2 = rcolors.Areas[i1];
                    for (int i2 = 1; i2 <= r2.Columns.Count; i2++)
                    {
                        for (int i3 = 1; i3 <= r2.Rows.Count; i3++)
                        {


                            Excel.Range r3 = r2.Cells[i3, i2] as Excel.Range;
                            if (r3.Interior.Color != null)
                            {
                                System.Drawing.Color cl = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(r3.Interior.Color));
                                string htmlcolor = System.Drawing.ColorTranslator.ToHtml(cl);
                                clrs.Add(htmlcolor);
                            }

                        }
                    }
                }
            }

            if (rangeLimits != null)
            {
                rlimits = rangeLimits as Excel.Range;
                for (int i1 = 1; i1 <= rlimits.Areas.Count; i1++)
                {
                    Excel.Range r2 = rlimits.Areas[i1];
                    for (int i2 = 1; i2 <= r2.Columns.Count; i2++)
                    {
                        for (int i3 = 1; i3 <= r2.Rows.Count; i3++)
                        {

                            Excel.Range r3 = r2.Cells[i3, i2] as Excel.Range;
                            r.Add(r3.Text.ToString());
                        }
                    }
                }
            }
            StringBuilder sbclr = new StringBuilder();
            sbclr.Clear();
            int n = 0;

            foreach (string s in clrs) sbclr.Append(string.Format(" c{0}=\"{1}\"", n++, s));
            StringBuilder sbrl = new StringBuilder();
            n = 0;
            foreach (string s in r) sbrl.Append(string.Format(" r{0}=\"{1}\"", n++, s));
            string sbuckets = string.Empty;
            if (distributionType != "Custom") sbuckets = string.Format(" buckets=\"{0}\"", buckets);
            string sPalette = (palette != string.Empty) ? string.Format(" palette=\"{0}\"", palette) : string.Empty;
            return string.Format("<ColorRule Distribution=\"{3}\" {4}{1}><Colors {0} /><Limits {2} /></ColorRule>"
                , sbclr.ToString()
                , sPalette
                , sbrl.ToString()
                , distributionType
                , sbuckets);
        }
#endregion

    #region Custom Worksheet Function( LayerLabels) 
        /// <summary>
        /// Returns the Labels definition describing the fonts and contents of the labels on a map
        /// </summary>
        /// <param name="content">Metadata field name(s), separated by commas, to display as label in this layer</param>
        /// <param name="fontsample">An excel range representing a country with a font sample. This will be converted to xml to show the normal font info for the country name label on th map</param>
        public string LayerLabels(string content, Excel.Range fontsample = null, string novaluecontent = "", Excel.Range novaluefontsample = null)
            {
            string fonttext = string.Empty;
            string fontnovalue = string.Empty;
            string defcontent = string.Empty;
            string defnovaluecontent = string.Empty;

            if (fontsample != null) fonttext = FontInfo(fontsample);
            if(novaluefontsample != null)
            { 
                fontnovalue = FontInfo(novaluefontsample, true);
                if (fontnovalue == fonttext) fontnovalue = string.Empty;
            }
            if (content != string.Empty) 
                defcontent = string.Format(" Content=\"{0}\"", content);
            if(novaluecontent != string.Empty)
            {
                defnovaluecontent = string.Format(" NoValueContent=\"{0}\"", novaluecontent);
                if (defcontent == defnovaluecontent) defnovaluecontent = string.Empty;
            }
            if (fonttext.Length + fontnovalue.Length + defcontent.Length + defnovaluecontent.Length == 0)
                return string.Empty;
            else
            {
                if (fonttext.Length + fontnovalue.Length == 0)
                    return string.Format("<Labels {0}{1}/>"
                        , defcontent , defnovaluecontent);
                else return string.Format("<Labels {0}{1}>{2}{3}</Labels>"
                , defcontent
                , defnovaluecontent
                , fonttext, fontnovalue);
            }
        }
#endregion
#region Custom Worksheet Function( mapDefinition) 
/// <summary>
/// Consutructs an XML string containing the map definition  to be uploaded to the rendering engine
/// </summary>
/// <param name="mapBackground">XML produced by the MapBackgroundinfo() function</param>
/// <param name="mapProperties">XML produced by the MapProperties() function</param>
/// <param name="countrylayer">XML produced by the DataLayer() function for country layer</param>
/// <param name="districtLayer">XML produced by the DataLayer() function for district layer</param>
/// <param name="placeslayer">XML produced by the PlacesLayer() function</param>
/// <param name="framelayer">XML produced by the FrameLayer() function</param>
/// <param name="tilelayer">XML produced by the TileLayer() function</param>
/// <param name="boundingboxlayer">XML produced by the BoundingBoxLayer() function</param>
/// <param name="countryhighlightlayer">XML produced by the BoundingBoxLayer() function</param>
/// <returns>XML string containing a mapDefinitio.</returns>
        public string mapDefinition(
            string mapBackground = "",
            string mapProperties = "",
            string countrylayer = "",
            string districtLayer = "",
            string placeslayer = "",
            string framelayer = "",
            string tilelayer = "",
            string boundingboxlayer = "",
            string countryhighlightlayer = ""
            )
        {
            return string.Format("<MapDefinition>{0}{1}{2}{3}{4}{5}{6}{7}{8}</MapDefinition>",
            mapBackground,
            mapProperties,
            countrylayer,
            districtLayer,
            placeslayer,
            framelayer,
            tilelayer,
            boundingboxlayer,
            countryhighlightlayer
            );
        }

#endregion
#region Custom Worksheet Function( mapFromTemplate) 
/// <summary>
/// Construct a map definition from a template and data elements
/// </summary>
/// <param name="template">The xml of the template to be applied</param>
/// <param name="countrydata">An xml string with the <Data> section for the country layer (produced by the mapData, mapPivotData or mapVLookupData etc functions)</param>
/// <param name="districtdata">An xml string with the <Data> section for the district layer (produced by the mapData, mapPivotData or mapVLookupData etc functions)</param>
/// <returns>An xml representation of a complete mapDefinition</returns>
        public string mapFromTemplate(string template, string countrydata = "", string districtdata = "")
        {
            system.Xml.XmlDocument xm = new system.Xml.XmlDocument();
            xm.LoadXml(template);
            if (countrydata.Length > 0 || districtdata.Length > 0)
            {
               system.Xml.XmlNode x = xm.SelectSingleNode("/MapDefinition/CountryLayer");
                system.Xml.XmlElement xe;
               if (x != null && countrydata.Length > 0)
               {
                  xe = x as system.Xml.XmlElement;
                   x= xe.SelectSingleNode("Data");
                   if (x != null) xe.RemoveChild(x);
                   xe.InnerXml += countrydata;
               }
               x = xm.SelectSingleNode("/MapDefinition/DistrictLayer");
               if (x != null && districtdata.Length > 0)
               {
                   xe = x as system.Xml.XmlElement;
                   x =  xe.SelectSingleNode("Data");
                   if (x != null) xe.RemoveChild(x);
                   xe.InnerXml += districtdata;
               }
            }
            return xm.OuterXml;
        }

#endregion
    }
}
