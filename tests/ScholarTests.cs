using System.Linq;
using System.Xml;
using AlteTor.Scholar.AirData;
using Xunit;

namespace AlteTor.Tests
{
    public class ScholarTests
    {
        const string Page = "<html><body><script language=\"javascript\">\r\nvar sojern_data = {\r\n\"travelport_iata\" : \"02345678\",\r\n\"air_segments\" : [\r\n{\r\n\"carrier_code\":\"QF\",\r\n\"flight_number\":\"401\",\r\n\"departure_date\":\"2027-01-04\",\r\n\"arrival_date\":\"2027-01-04\"\r\n},\r\n{\r\n\"carrier_code\":\"VA\",\r\n\"flight_number\":\"820\",\r\n\"departure_date\":\"2027-01-09\"\r\n}\r\n]\r\n};\r\n</script>\r\n<table class=\"infoPrintBorder\"><tr><td>Itinerary</td></tr></table>\r\n"
            + "<div>[ Flight ] Qantas Airways (QF) #401\r\nConfirmation Number:\r\nXK7Q2B\r\nDepart:\r\n7:05 PM Mon 4 Jan\r\nArrive:\r\n8:35 PM Mon 4 Jan\r\n<span class=\"dtstart\">4 Jan</span></div></body></html>";

        static XmlDocument Scrape(string page)
        {
            var html = new HtmlAgilityPack.HtmlDocument();
            html.LoadHtml(page);
            var result = new XmlDocument();
            result.LoadXml("<Itin gds=\"G\"><Tickets/><Flights/></Itin>");
            return VTScraper.scrapeItinerary(html, result);
        }

        [Fact]
        public void VTScraper_ReadsSegmentsAndFlightDetail()
        {
            XmlDocument x = Scrape(Page);
            Assert.Equal("02345678", x.DocumentElement.GetAttribute("agentIata"));
            var flights = x.SelectNodes("//Flight");
            Assert.Equal(2, flights.Count);
            var qf = (XmlElement)flights[0];
            Assert.Equal("1", qf.GetAttribute("leg"));
            Assert.Equal("Qantas Airways", qf.GetAttribute("carrier_name"));
            Assert.Equal("XK7Q2B", qf.GetAttribute("confirmation_number"));
            Assert.Equal("2027-01-04T19:05", qf.GetAttribute("departure_date"));
            Assert.Equal("2027-01-09", ((XmlElement)flights[1]).GetAttribute("departure_date"));
            var qf1401 = (XmlElement)Scrape(Page.Replace("401", "1401").Replace(" class=\"infoPrintBorder\"", "")).SelectSingleNode("//Flight");
            Assert.Equal("Qantas Airways XK7Q2B", qf1401.GetAttribute("carrier_name") + " " + qf1401.GetAttribute("confirmation_number"));
            // tripView.scrapeExpense (its WebBrowser shows nothing under Mono) reads a traveller option's text as its NextSibling
            var pax = new HtmlAgilityPack.HtmlDocument();
            pax.LoadHtml("<select id=\"selPax\"><option value=\"?p=1\">Smith, John<option value=\"?p=2\">Smith, Jane</select>");
            Assert.Equal("Smith, John|Smith, Jane", string.Join("|", pax.DocumentNode.SelectNodes("//select[@id=\"selPax\"]/option").Select(o => o.NextSibling?.InnerText)));
        }

        [Fact]
        public void VTScraper_MarksAPageWithoutSegmentsOrDetail()
        {
            Assert.Equal("true", Scrape("<html><script language=\"javascript\">var x = 1;</script></html>")
                .SelectSingleNode("//Flights/@notFound")?.Value);
            Assert.Equal("true", Scrape("<html><body>No itinerary</body></html>").SelectSingleNode("//Flights/@notFound")?.Value);
            Assert.Equal("true", Scrape(Page.Substring(0, Page.IndexOf("<div>")) + "</body></html>")
                .SelectSingleNode("//Flights/@detailNotFound")?.Value);
        }
    }
}
