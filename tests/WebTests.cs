using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using AlteTor.Common;
using AlteTor.Comms;
using AlteTor.Comms.Email;
using AlteTor.Comms.SMS;
using AlteTor.Comms.Web;
using AlteTor.Scholar.AirData;
using AlteTor.Scholar.FXRate;
using WebServer;
using Xunit;

namespace AlteTor.Tests
{
    // Each test starts the web stand-in on a free port and sends the code's requests to it as their proxy.
    public class WebTests : IDisposable
    {
        readonly Server server = new Server(Server.FreePort());
        readonly IWebProxy proxy = WebRequest.DefaultWebProxy;
        readonly HttpListener far = new HttpListener();

        public WebTests() => WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = proxy;
            server.Dispose();
            far.Close();
        }

        // a far server of the test's own (a plain web server, an authenticating proxy), reached as the proxy
        void Far(Func<HttpListenerContext, byte[]> answer)
        {
            int port = Server.FreePort();
            far.Prefixes.Add($"http://*:{port}/");
            far.Start();
            new Thread(() => { try { while (true) { var c = far.GetContext(); byte[] b = answer(c); c.Response.OutputStream.Write(b, 0, b.Length); c.Response.Close(); } } catch (Exception) { } }) { IsBackground = true }.Start();   // ends as far closes
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        static ClickatellApiXML Gateway(string password = "sms-Pass-1") =>
            new ClickatellApiXML { APIID = "3372914", User = "altetor", Password = password };

        static MessageMaker Maker(string password) => new MessageMaker { PrimaryRenderer = Gateway(password),
            Template = new StandardMessageTemplate { To = "%Phone%", Body = "Hi %Name%" },
            DataSource = DocumentDataSource.getDocumentDataSource(CommsTests.People()) };

        [Fact]
        public void Sms_SendsThroughTheGatewayAlsoAsRenderer()
        {
            SMSResponse sent = Gateway().Send(new StandardMessage { To = "61412345678", Body = "Meeting at 10 & 50% +1" });
            ((IMessageRenderer)Gateway()).RenderMessage(new StandardMessage { To = "61400000001", Body = new string('x', 200) });
            Assert.Equal("61412345678", sent.To);
            Assert.Equal(sent.MsgID, (string)server.Sent[0].Attribute("id"));
            Assert.Equal(new[] { "Meeting at 10 & 50% +1", new string('x', 200) }, server.Sent.Select(m => m.Value));
            // a gateway answering 200 OK: each reply is read (and let go), a fault thrown
            Far(c => Encoding.UTF8.GetBytes(new StreamReader(c.Request.InputStream).ReadToEnd().Contains("wrong")
                ? "<clickAPI><xmlErrorResp><fault>001, Authentication failed</fault></xmlErrorResp></clickAPI>" : "<clickAPI><sendMsgResp><apiMsgId>m1</apiMsgId><to>61412345678</to></sendMsgResp></clickAPI>"));
            for (int i = 0; i < 3; i++)
                Assert.Equal("m1", Gateway().Send(new StandardMessage { To = "61412345678", Body = "Hi" }).MsgID);
            Assert.Throws<Exception>(() => Gateway("wrong").Send(new StandardMessage { To = "61412345678", Body = "Hi" }));
        }

        [Fact]
        public void MessageMaker_SendsEachRecordThatBeforeSendLetsThrough()
        {
            MessageMaker maker = Maker("sms-Pass-1");
            maker.BeforeSend += (StandardMessage m, out bool cancel) =>
            {
                m.To = m.CleanPhoneNumber(m.To, "AU");
                cancel = m.Body == "Hi Ann";
            };
            maker.MakeMessages();
            Assert.Equal("61400000001:Hi Bob", string.Join(";", server.Sent.Select(m => m.Attribute("to").Value + ":" + m.Value)));
        }

        [Fact]
        public void GatewayFault_IsThrownAndReachesSendError()
        {
            Assert.Equal("001, Authentication failed",
                Assert.Throws<Exception>(() => Gateway("wrong").Send(new StandardMessage { To = "61412345678", Body = "Hi" })).Message);
            MessageMaker maker = Maker("sms-Pass-1");
            var errors = new List<string>();
            maker.SendError += (m, e) => errors.Add(m.To + ": " + e);
            maker.MakeMessages();
            Assert.Equal(new[] { "0412 345 678: 105, Invalid Destination Address", "+61 400 000 001: 105, Invalid Destination Address" }, errors);
            Assert.Empty(server.Sent);
        }

        [Fact]
        public void WebSources_DownloadFilesPagesReportsAndSoapReplies()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "webtests")).FullName;
            string file = new httpSource { Url = "http://intranet.example/docs/price-list.csv", DestinationFileName = Path.Combine(dir, "prices.csv") }.Download();
            Assert.Equal(Path.Combine(dir, "prices.csv"), file);
            Assert.StartsWith("Item,Price", File.ReadAllText(file));
            Assert.StartsWith("Team plan", File.ReadAllText(new SPSource { Url = "http://sharepoint.example/sites/team/Documents/plan.txt" }.Download()));
            Assert.Equal(2, new HtmlSource { Url = "http://intranet.example/news/index.html" }.GetResponsePage().DocumentNode.SelectNodes("//li").Count);
            string report = new SSRSSource { ReportServerUrl = "http://reports.example/ReportServer", ReportPath = "/Sales/Monthly", ReportParameters = "Region=North" }.Download();
            Assert.EndsWith("Monthly.xls", report);
            Assert.Equal(3, XDocument.Load(report).Descendants(XName.Get("Row", "urn:schemas-microsoft-com:office:spreadsheet")).Count());
            var soap = new SoapSource { Url = "http://services.example/airlines.asmx", SoapMethod = "GetAirline", SoapAction = "http://tempuri.org/GetAirline", SoapArgs = "<code>QF</code>" };
            Assert.Equal("Qantas", soap.GetXmlDocument().GetElementsByTagName("name")[0].InnerText);
            for (int i = 0; i < 3; i++)   // a folder nobody may write to: an error each time, and the connection let go
                Assert.Throws<AggregateException>(() => Task.Run(() => new httpSource { Url = "http://intranet.example/docs/price-list.csv", DestinationFileName = "/proc/prices.csv" }.Download()).Wait(10000));
            // a server that names no file, gzips when asked, and a proxy that wants its credentials
            Far(c =>
            {
                if (c.Request.Url.AbsolutePath == "/proxied.csv" && c.Request.Headers["Proxy-Authorization"] == null)
                {
                    c.Response.StatusCode = 407;
                    c.Response.AddHeader("Proxy-Authenticate", "Basic realm=\"proxy\"");
                }
                byte[] text = Encoding.UTF8.GetBytes("Item " + c.Request.Url.AbsolutePath);
                if (c.Request.Url.AbsolutePath != "/zipped.csv") return text;
                c.Response.AddHeader("Content-Encoding", "gzip");
                using (var m = new MemoryStream())
                {
                    using (var z = new GZipStream(m, CompressionMode.Compress)) z.Write(text, 0, text.Length);
                    return m.ToArray();
                }
            });
            Assert.Equal("Item /zipped.csv", File.ReadAllText(new httpSource { Url = "http://intranet.example/zipped.csv" }.Download()));
            string a = new httpSource { Url = "http://intranet.example/a.csv" }.Download(), b = new httpSource { Url = "http://intranet.example/b.csv" }.Download();
            Assert.Equal("Item /a.csv", File.ReadAllText(a));
            Assert.Equal("Item /b.csv", File.ReadAllText(b));
            int asked = 0;
            var source = new httpSource { Url = "http://intranet.example/proxied.csv" };
            source.ProxyCredentialsRequired += (object s, out bool retry) => { ((httpSource)s).SetProxyCredentials("proxyuser", "Proxy-1", ""); retry = ++asked < 3; };
            Assert.Equal("Item /proxied.csv", File.ReadAllText(source.Download()));
            Assert.Equal(1, asked);
        }

        [Fact]
        public void Unauthorised_AsksForCredentialsThroughTheEvent()
        {
            int asked = 0;
            string Fetch(string password)
            {
                var source = new httpSource { Url = "http://intranet.example/secure/budget.csv" };
                source.CredentialsRequired += (object s, out bool retry) =>
                {
                    ((httpSource)s).SetCredentials("reader", password, "OFFICE");
                    retry = ++asked < 3;
                };
                return source.Download();
            }
            Assert.StartsWith("Quarter,Budget", File.ReadAllText(Fetch("Read-1234")));
            Assert.Equal(1, asked);
            asked = 0;
            Assert.Equal("", Fetch("wrong"));
            Assert.Equal(3, asked);
        }

        [Fact]
        public void FXRates_GivesMonthlyAveragesOfEachPair()
        {
            var fx = new FXRates { FromMonth = 1, FromYear = 2023, ToMonth = 3, ToYear = 2023 };
            fx.AddCurrency("AUD");
            fx.AddCurrency("USD");
            var pair = XElement.Parse(fx.GetFX()).Elements("FX").First();
            Assert.Equal("AUD>USD 2023/1=0.69465 2023/2=0.6923 2023/3=0.66922", pair.Attribute("from").Value + ">" + pair.Attribute("to").Value + " "
                + string.Join(" ", pair.Elements("FXR").Select(r => $"{r.Attribute("y").Value}/{r.Attribute("m").Value}={r.Attribute("r").Value}")));
            fx.AddCurrency("EUR");
            Assert.Equal(6, XElement.Parse(fx.GetFX()).Elements("FX").Count());
        }

        [Fact]
        public void AirlineIndex_ListsTheLettersAirlines()
        {
            var byIata = XElement.Parse(new AirlineData().readbyIata("Q"));
            Assert.Equal("QF/QFA/Qantas QR/QTR/Qatar Airways", string.Join(" ", byIata.Elements("A").Select(a => $"{a.Element("iata").Value}/{a.Element("icao").Value}/{a.Element("n").Value}")));
            Assert.Equal(new[] { "AAL", "AFR", "ANZ" }, XElement.Parse(new AirportData().readbyIcao("A")).Descendants("icao").Select(e => e.Value));
            string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "airdata")).FullName;
            File.WriteAllText(Path.Combine(data, "server.xml"), "<server/>");
            File.WriteAllText(Path.Combine(data, "airlines.csv"), "icao,iata,awb,name,country\nBWA,BW,106,Caribbean Airlines,Trinidad & Tobago");
            using (var tt = new Server(Server.FreePort(), data))
            {
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + tt.Port);
                Assert.Equal("Trinidad & Tobago", XElement.Parse(new AirlineData().readbyIata("B")).Element("A").Element("c").Value);
                Assert.Equal("Trinidad & Tobago", XElement.Parse(new AirportData().readbyIcao("B")).Element("A").Element("c").Value);
            }
        }
    }
}
