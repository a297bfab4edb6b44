/*
 * Declares the COM-visible dual interfaces for the airline and airport readers and implements the
 * airport one. AirportData.readbyIcao builds an index page address from the first letter and
 * fetches it through webUtilities. It then takes the first table under the element with id "page"
 * and turns each row with td cells into an A element through extractRowResults. t wraps the joined
 * rows in one root element. Unlike the airline reader, the cell order here is fixed: ICAO in cell
 * 0 and IATA in cell 1.
 */
using System;
using AlteTor.Scholar.FXRate;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using HtmlAgilityPack;


namespace AlteTor.Scholar.AirData
{
    /// <summary>
    /// A dual interface can be called both through late-bound dispatch and through its vtable. The
    /// Guid values identify the interfaces to COM, so clients built against them depend on these
    /// exact values.
    /// </summary>
    [ComVisible(true)]
    [Guid("5B9AEC17-62DA-4481-B719-21186033494A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAirlineData
    {
        string readbyIcao(string FirstLetter);
        string readbyIata(string FirstLetter);
    }

    [ComVisible(true)]
    [Guid("2FD97724-E623-4EB1-B2A6-C28EF715CDAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAirportData
    {
        string readbyIcao(string FirstLetter);
    }

    [Guid("7182D7C7-5E06-4FD2-9C24-C52CEB2F6F99")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAirportData))]
    [ProgId("ScholarServices.AirportData")]
    public class AirportData : IAirportData
    {

        #region IAirportData Members

        public string readbyIcao(string FirstLetter)
        {
            string url = string.Format("http://www.azworldairports.com/indexes/p-alic{0}.cfm",
             FirstLetter);


            HtmlDocument i_html = webUtilities.getGetResponsePage(url);
            HtmlNode table = i_html.GetElementbyId("page").SelectSingleNode("table");

            string xmlText = string.Empty;

            int index = 0;
            // Index starts at 0 and page is fixed at 1, so rows are numbered 1.0, 1.1, 1.2 in the
            // Ix element.
            foreach (HtmlNode child in table.SelectNodes(".//tr[td]"))
                xmlText += extractRowResults(child, 1, index++);
            xmlText = t("Airlines", xmlText);

            return xmlText;
        }

        protected string extractRowResults(HtmlNode ochild, int page, int index)
        {
            string oicao = ochild.ChildNodes[0].InnerText.Trim();
            string oiata = ochild.ChildNodes[1].InnerText.Trim();
            // Name, second name and country are entity-decoded, trimmed and then XML-escaped. For
            // example, &amp; in the HTML becomes a literal & and is written out as &amp; again, so
            // the fragment stays well-formed.
            string aname = System.Security.SecurityElement.Escape(HtmlEntity.DeEntitize(ochild.ChildNodes[2].InnerText).Trim());
            string nname = System.Security.SecurityElement.Escape(HtmlEntity.DeEntitize(ochild.ChildNodes[3].InnerText).Trim());
            string apcountry = System.Security.SecurityElement.Escape(HtmlEntity.DeEntitize(ochild.ChildNodes[4].InnerText).Trim());

            return t("A", string.Format("<Ix>{5}.{6}</Ix><icao>{0}</icao><iata>{1}</iata><awb>{2}</awb><n>{3}</n><c>{4}</c>",
                oicao, oiata, aname, nname, apcountry, page, index));
        }
        /// <summary>
        /// An empty value gives &lt;tag/&gt;, so an empty table still yields a single root element.
        /// </summary>
        protected string t(string tag, string value)
        {
            if (value.Length > 0)
                return "<" + tag + ">" + value + "</" + tag + ">";

            return "<" + tag + "/>";

        }
        #endregion
    }
}
