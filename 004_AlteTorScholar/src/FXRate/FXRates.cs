/*
 * Fetches monthly average exchange rates from a web service and returns them as an FXTable XML
 * string. Callers set the month range, add codes with AddCurrency, then call GetFX. Reset clears
 * both so the object can be reused. GetFX posts form queries through webUtilities, either once per
 * base currency or once per ordered pair. parsePage turns the CSV text in each reply into FX
 * elements with one FXR per month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteTor.Scholar.AirData;
using HtmlAgilityPack;
using System.Runtime.InteropServices;

namespace AlteTor.Scholar.FXRate
{
    [Guid("00911403-016F-49A7-BE5A-735FDFD87007")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IFXRates))]
    [ProgId("ScholarServices.FXRates")]
    public class FXRates : IFXRates
    {
        #region IFXRates Members

        private string URL = "http://www.oanda.com/currency/average";
        /// <summary>
        /// The order of addition sets the order of FX blocks in the output. Duplicates are kept and
        /// queried again.
        /// </summary>
        private List<string> Currencies = new List<string>();

        public int FromMonth { get; set; }

        public int FromYear { get; set; }

        public int ToMonth { get; set; }

        public int ToYear { get; set; }

        public void Reset()
        {
            Currencies.Clear();
            FromMonth = 0;
            ToMonth = 0;
            FromYear = 0;
            ToYear = 0;
        }

        /// <summary>
        /// The code is returned unchanged, with no check or case change.
        /// </summary>
        public string AddCurrency(string CurrencyCode)
        {
            Currencies.Add(CurrencyCode);
            return CurrencyCode;
        }

        public string GetFX()
        {
            // The per-base path is taken when the range is a single month or exactly two
            // currencies are listed; otherwise one request goes out per ordered pair. With three
            // currencies over several months, that means 3×2 = 6 requests instead of 3.
            if ((FromMonth == ToMonth && FromYear == ToYear) || Currencies.Count == 2)
                return getFXQuick();
            else
                return getFXSlow();
        }

        private string getFXSlow()
        {
            string xmlText = string.Empty;

            for (int i = 0; i < Currencies.Count; i++)
            {
                for (int j = 0; j < Currencies.Count; j++)
                {
                    if (i == j)
                        continue;
                    string fromCurr = Currencies[i];
                    // Asks for monthly averages of an amount of 1, in CSV form, from
                    // FromMonth/FromYear to ToMonth/ToYear.
                    string query = string.Format("amount=1&avg_type=Month&start_month={0}&start_year={1}&end_month={2}&end_year={3}&base_2=&codes=&interbank=0&Submit=Get+Table&format=CSV",
                     FromMonth,
                     FromYear,
                     ToMonth,
                     ToYear);

                    query += string.Format("&base={0}&exchange={1}", Currencies[i], Currencies[j]);

                    HtmlDocument resultDoc = webUtilities.getPostResponsePage(URL, query);

                    xmlText += parsePage(resultDoc, fromCurr);

                }
            }
            xmlText = "<FXTable>" + xmlText + "</FXTable>";

            return xmlText;
        }

        private string getFXQuick()
        {
            string xmlText = string.Empty;

            for (int i = 0; i < Currencies.Count; i++)
            {
                string fromCurr = Currencies[i];
                string query = string.Format("amount=1&avg_type=Month&start_month={0}&start_year={1}&end_month={2}&end_year={3}&base_2=&codes=&interbank=0&Submit=Get+Table&format=CSV",
                 FromMonth,
                 FromYear,
                 ToMonth,
                 ToYear);

                query += string.Format("&base={0}", Currencies[i]);

                // Every other currency is added as a further exchange parameter. For USD, EUR and
                // GBP, the first request carries base=USD&exchange=EUR&exchange=GBP.
                for (int j = 0; j < Currencies.Count; j++)
                {
                    if (i == j) continue;
                    query += string.Format("&exchange={0}", Currencies[j]);
                }

                HtmlDocument resultDoc = webUtilities.getPostResponsePage(URL, query);

                xmlText += parsePage(resultDoc, fromCurr);
            }
            xmlText = "<FXTable>" + xmlText + "</FXTable>";

            return xmlText;
        }

        /// <summary>
        /// Blocks starting with a newline and "Starting Date" are skipped. In every other block,
        /// the first non-empty line names the target currency and each later line is one month,
        /// with the rate in its second comma field.
        /// </summary>
        private string parsePage(HtmlDocument html, string baseCurr)
        {
            string xmlText = string.Empty;

            HtmlNodeCollection result = html.DocumentNode.SelectNodes("//pre");

            foreach (var node in result ?? Enumerable.Empty<HtmlNode>())
            {
                string s = node.InnerText;
                char[] rn = new char[] { '\r', '\n' };

                if (s.StartsWith("\nStarting Date"))
                    continue;

                string[] resultLines = s.Split(rn, StringSplitOptions.RemoveEmptyEntries);
                int tempyear = 0, tempmonth = 0;
                string toCurr = resultLines[0];
                xmlText += string.Format("<FX from=\"{0}\" to=\"{1}\">", baseCurr, toCurr);

                // Months are counted from FromMonth/FromYear rather than read from the CSV,
                // wrapping 12 to 1 and adding a year. With FromMonth 11, rows 1 to 3 become months
                // 11, 12 and then 1 of the next year, so rows must come in order with no gaps.
                for (int j = 1; j < resultLines.Length; j++)
                {
                    if (j == 1)//start
                    {
                        tempmonth = FromMonth;
                        tempyear = FromYear;
                    }
                    else
                    {
                        tempmonth++;
                        if (tempmonth == 13)
                        {
                            tempmonth = 1;
                            tempyear++;
                        }
                    }
                    // Each line needs at least two comma-separated fields, and the rate text is
                    // copied as is.
                    string[] fields = resultLines[j].Split(new char[] { ',' });
                    xmlText += string.Format("<FXR y=\"{0}\" m=\"{1}\" r=\"{2}\"/>",
                                    tempyear,
                                    tempmonth,
                                    fields[1]);                                        
                }
                xmlText += "</FX>";
            }
            return xmlText;
        }
        #endregion

    }
}
