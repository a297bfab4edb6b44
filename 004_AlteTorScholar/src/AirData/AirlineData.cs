/*
 * Builds an XML list of airlines from a remote index page chosen by first letter, ordered either
 * by ICAO or by IATA code. Both public readers pass their letter to readairlineTable. It fetches
 * the page through webUtilities and walks the data rows of the first table under the element with
 * id "page". extractRowResults turns each row into an A fragment, and t wraps them all in an
 * Airlines root.
 */
using System;
using AlteTor.Scholar.FXRate;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using HtmlAgilityPack;


namespace AlteTor.Scholar.AirData
{
	[Guid("65A19AE8-5DA2-4764-A70D-73B9A5479E28")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IAirlineData))]
	[ProgId("ScholarServices.AirlineData")]
	public class AirlineData : IAirlineData
	{

		#region IAirlineData Members
		public string readbyIcao(string FirstLetter)
		{
			return readairlineTable(FirstLetter, "c");
		}
		public string readbyIata(string FirstLetter)
		{
			return readairlineTable(FirstLetter, "a");
		}
		/// <summary>
		/// The flag is "c" for an ICAO-ordered page and "a" for an IATA-ordered one. It picks the
		/// page address and also tells extractRowResults which of the first two cells holds which
		/// code.
		/// </summary>
		private string readairlineTable(string FirstLetter, string iata_or_icao)
		{
			string url = string.Format("http://www.azworldairports.com/indexes/p-ali{0}{1}.cfm", iata_or_icao,
			 FirstLetter);


			HtmlDocument i_html = webUtilities.getGetResponsePage(url);
			HtmlNode table = i_html.GetElementbyId("page").SelectSingleNode("table");

			string xmlText = string.Empty;

			int index = 0;
			// The XPath keeps only rows that have td cells, so header rows are skipped. Page is
			// always 1 and index starts at 0, so Ix reads 1.0, 1.1, 1.2 and so on.
			foreach (HtmlNode child in table.SelectNodes(".//tr[td]"))
				xmlText += extractRowResults(child, 1, index++, iata_or_icao);
			xmlText = t("Airlines", xmlText);

			return xmlText;
		}

		protected string extractRowResults(HtmlNode ochild, int page, int index, string iata_or_icao)
		{
			// The ICAO page has the ICAO code in cell 0 and the IATA page has it in cell 1.
			// Swapping the indices puts each code in the same output element whichever page was
			// read.
			string oicao = ochild.ChildNodes[iata_or_icao == "c" ? 0 : 1].InnerText.Trim();
			string oiata = ochild.ChildNodes[iata_or_icao == "c" ? 1 : 0].InnerText.Trim();
			string aname = System.Security.SecurityElement.Escape(HtmlEntity.DeEntitize(ochild.ChildNodes[2].InnerText).Trim());
			string nname = ochild.ChildNodes[3].InnerText.Trim();
			string pcountry = System.Security.SecurityElement.Escape(HtmlEntity.DeEntitize(ochild.ChildNodes[4].InnerText).Trim());

			return t("A", string.Format("<Ix>{5}.{6}</Ix><icao>{0}</icao><iata>{1}</iata><awb>{2}</awb><n>{3}</n><c>{4}</c>",
				oicao, oiata, aname, nname, pcountry, page, index));
		}
		/// <summary>
		/// An empty value gives a self-closing tag, so a page with no data rows still returns a
		/// well-formed &lt;Airlines/&gt;.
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
