/*
 * Stand-in for the web servers the suite talks to, which cannot be had here: the SMS gateway
 * (ClickatellApiXML), the FX monthly averages page (FXRates), the airline index pages (AirlineData,
 * AirportData), a report server's URL access (SSRSSource, MapMaker), a SOAP service (SoapSource) and
 * plain files (httpSource, HtmlSource, SPSource), all worked from the small files in data/.
 * The code's URLs name far hosts, so a run reaches this server as its proxy (http_proxy, or
 * WebRequest.DefaultWebProxy): it answers by path whatever host a request names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace WebServer
{
    public class Server : IDisposable
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        readonly HttpListener listener = new HttpListener();
        readonly string data;
        readonly XElement config;
        readonly Dictionary<string, byte[]> challenges = new Dictionary<string, byte[]>();
        public readonly List<XElement> Sent = new List<XElement>();
        public readonly List<string> Rendered = new List<string>();   // the MapDefinition of each picture asked for
        public int Port { get; }

        // port 0: the port server.xml names
        public Server(int port = 0, string dataFolder = null)
        {
            data = dataFolder ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data");
            config = XElement.Load(Path.Combine(data, "server.xml"));
            Port = port > 0 ? port : (int)config.Attribute("port");
            // a proxied request names the far host and Mono's listener matches prefixes by that host,
            // so it listens on every host name; Answer serves none but this machine
            listener.Prefixes.Add($"http://*:{Port}/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose() => listener.Close();

        static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : null);
            Console.WriteLine($"Web stand-in on 127.0.0.1:{server.Port}; run with http_proxy=http://127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch (Exception) { return; }
                Answer(c);
            }
        }

        void Answer(HttpListenerContext c)
        {
            var resp = c.Response;
            try
            {
                if (!IPAddress.IsLoopback(c.Request.RemoteEndPoint.Address)) { resp.Abort(); return; }
                string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = c.Request.Url.AbsolutePath, action = c.Request.Headers["SOAPAction"];
                if (path == "/xml/xml") Sms(Form(body)["data"].FirstOrDefault(), resp);
                else if (path == "/currency/average") Fx(Form(body), resp);
                else if (path.StartsWith("/indexes/p-ali")) AirlineIndex(path, resp);
                else if (path.EndsWith("/reportserver", StringComparison.OrdinalIgnoreCase)) Report(c.Request.Url.Query, body, resp);
                else if (action != null) Soap(action, body, resp);
                else Files(c, WebUtility.UrlDecode(path), resp);
            }
            catch (Exception x)
            {
                try { Write(resp, 500, "text/plain", x.Message); } catch (Exception) { }   // the client may have gone
            }
        }

        static void Write(HttpListenerResponse resp, int status, string type, object content, string name = null)
        {
            byte[] bytes = content as byte[] ?? Encoding.UTF8.GetBytes(content.ToString());
            resp.StatusCode = status;
            resp.ContentType = type;
            if (name != null) resp.AddHeader("Content-Disposition", $"attachment; filename=\"{name}\"");
            resp.ContentLength64 = bytes.Length;
            resp.OutputStream.Write(bytes, 0, bytes.Length);
            resp.Close();
        }

        static ILookup<string, string> Form(string s) => s.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
            .ToLookup(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "", StringComparer.OrdinalIgnoreCase);

        string[][] Table(string file) => File.ReadLines(Path.Combine(data, file)).Select(l => l.Split(',')).ToArray();

        // the gateway: the form's data value (decoded, as a real gateway reads it) is "<clickAPI><sendMsg>…"
        void Sms(string data, HttpListenerResponse resp)
        {
            XElement msg = XElement.Parse(data).Element("sendMsg"), account = config.Element("gateway");
            string to = (string)msg.Element("to"), text = (string)msg.Element("text") ?? "", fault = null;
            int parts = (int?)msg.Element("concat") ?? 1;
            if (new[] { "api_id", "user", "password" }.Any(n => (string)msg.Element(n) != (string)account.Attribute(n)))
                fault = "001, Authentication failed";
            else if (!Regex.IsMatch(to ?? "", @"^\d{7,15}$"))
                fault = "105, Invalid Destination Address";
            else if (text.Length > (parts == 1 ? 160 : 153 * parts))
                fault = "113, Maximum message parts exceeded";
            string id = Guid.NewGuid().ToString("N");
            if (fault == null)
            {
                Sent.Add(new XElement("msg", new XAttribute("id", id), new XAttribute("to", to), text));
                Console.WriteLine($"SMS {id} to {to}: {text}");
            }
            var reply = fault == null ? new XElement("sendMsgResp", new XElement("apiMsgId", id), new XElement("to", to))
                : new XElement("xmlErrorResp", new XElement("fault", fault));
            Write(resp, 202, "text/xml", new XElement("clickAPI", reply));
        }

        // monthly averages of the daily rates in fx.csv (units per USD), one <pre> per exchange currency
        void Fx(ILookup<string, string> f, HttpListenerResponse resp)
        {
            string[][] t = Table("fx.csv");
            var days = t.Skip(1).Select(r => new { Date = DateTime.Parse(r[0], inv),
                Rate = t[0].Zip(r, (h, v) => new { h, v }).Skip(1).ToDictionary(x => x.h, x => double.Parse(x.v, inv)) }).ToList();
            days.ForEach(d => d.Rate["USD"] = 1);
            string b = f["base"].First();
            double amount = double.Parse(f["amount"].FirstOrDefault() ?? "1", inv);
            DateTime from = new DateTime(int.Parse(f["start_year"].First()), int.Parse(f["start_month"].First()), 1),
                to = new DateTime(int.Parse(f["end_year"].First()), int.Parse(f["end_month"].First()), 1);
            var page = new StringBuilder($"<html><body><pre>\nStarting Date: {from:yyyy-MM-dd}\tEnding Date: {to.AddMonths(1).AddDays(-1):yyyy-MM-dd}</pre>");
            foreach (string x in f["exchange"])
            {
                if (!days[0].Rate.ContainsKey(x) || !days[0].Rate.ContainsKey(b)) { page.Append($"<p>No rates for {b}/{x}</p>"); continue; }
                page.Append("<pre>").Append(x).Append('\n');
                for (DateTime m = from; m <= to; m = m.AddMonths(1))
                {
                    var rates = days.Where(d => d.Date.Year == m.Year && d.Date.Month == m.Month).Select(d => amount * d.Rate[x] / d.Rate[b]).ToList();
                    page.Append(m.ToString("MMM yyyy", inv)).Append(',').Append(rates.Count > 0 ? rates.Average().ToString("0.#####", inv) : "n/a").Append('\n');
                }
                page.Append("</pre>");
            }
            Write(resp, 200, "text/html", page.Append("</body></html>"));
        }

        // p-alic{letter}.cfm: airlines by ICAO code, p-alia{letter}.cfm: by IATA code (that column first)
        void AirlineIndex(string path, HttpListenerResponse resp)
        {
            var m = Regex.Match(path, @"^/indexes/p-ali([ca])(\w)\.cfm$");
            if (!m.Success) { Write(resp, 404, "text/html", "<html><body>404 Not Found</body></html>"); return; }
            bool iata = m.Groups[1].Value == "a";
            var rows = Table("airlines.csv").Skip(1).Select(r => iata ? new[] { r[1], r[0], r[2], r[3], r[4] } : r)
                .Where(r => r[0].StartsWith(m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)).OrderBy(r => r[0]);
            var page = new StringBuilder("<html><body><div id=\"page\"><table><tr><th>")
                .Append(iata ? "IATA</th><th>ICAO" : "ICAO</th><th>IATA").Append("</th><th>AWB</th><th>Airline</th><th>Country</th></tr>");
            foreach (var r in rows)
                page.Append("<tr>").Append(string.Concat(r.Select(v => "<td>" + WebUtility.HtmlEncode(v) + "</td>"))).Append("</tr>");
            Write(resp, 200, "text/html", page.Append("</table></div></body></html>"));
        }

        // URL access: ?/Folder/Report&rs:Command=Render&rs:Format=…, parameters in the query or the body;
        // a report is data/reports/Folder/Report.csv, its rows filtered by the parameters naming its columns
        void Report(string query, string body, HttpListenerResponse resp)
        {
            string item = WebUtility.UrlDecode(query.TrimStart('?').Split('&')[0]), name = Path.GetFileName(item);
            var args = Form(query.Substring(query.IndexOf('&') + 1) + "&" + body);
            string format = args["rs:Format"].FirstOrDefault() ?? "HTML4.0";
            if (format == "IMAGE")
            {
                // a map or chart: a blank picture (no renderer here)
                Rendered.Add(args["MapDefinition"].FirstOrDefault());
                var pic = new MemoryStream();
                using (var bmp = new Bitmap(400, 300))
                {
                    using (var g = Graphics.FromImage(bmp)) g.Clear(Color.White);
                    bmp.Save(pic, ImageFormat.Jpeg);
                }
                Write(resp, 200, "image/jpeg", pic.ToArray(), name + ".jpg");
                return;
            }
            string file = Path.Combine(data, "reports", item.TrimStart('/') + ".csv");
            if (!File.Exists(file)) { Write(resp, 404, "text/html", $"<html><body>rsItemNotFound: The item '{item}' cannot be found.</body></html>"); return; }
            string[][] t = Table(file);
            string[] cols = t[0];
            var rows = t.Skip(1).Where(r => cols.Select((c, i) => !args[c].Any() || args[c].Contains(r[i], StringComparer.OrdinalIgnoreCase)).All(ok => ok));
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            switch (format)
            {
                case "CSV":
                    Write(resp, 200, "text/csv", string.Join("\r\n", new[] { cols }.Concat(rows).Select(r => string.Join(",", r))), name + ".csv");
                    break;
                case "XML":
                    Write(resp, 200, "text/xml", new XElement("Report", new XAttribute("Name", name),
                        rows.Select(r => new XElement("Row", cols.Select((c, i) => new XAttribute(c, r[i]))))), name + ".xml");
                    break;
                case "EXCEL":
                    var book = new XElement(ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", ss), new XElement(ss + "Worksheet",
                        new XAttribute(ss + "Name", name), new XElement(ss + "Table", new[] { cols }.Concat(rows).Select(r => new XElement(ss + "Row",
                        r.Select(v => new XElement(ss + "Cell", new XElement(ss + "Data",
                            new XAttribute(ss + "Type", double.TryParse(v, NumberStyles.Float, inv, out _) ? "Number" : "String"), v))))))));
                    Write(resp, 200, "application/vnd.ms-excel", "<?xml version=\"1.0\"?>" + book, name + ".xls");
                    break;
                // HTML4.0, which is also what a request without rs:Format gets, ends up here as a
                // 400, whereas a real report server renders the report as HTML.
                default:
                    Write(resp, 400, "text/html", $"<html><body>rsRenderingExtensionNotFound: {format}</body></html>");
                    break;
            }
        }

        // the SOAP service: GetAirline(code) finds an airline in airlines.csv by its ICAO or IATA code
        void Soap(string action, string body, HttpListenerResponse resp)
        {
            XElement call = XElement.Parse(body).Element(soap + "Body").Elements().First();
            XNamespace ns = call.Name.Namespace;
            string method = call.Name.LocalName, code = (string)call.Element(ns + "code"), fault = null;
            string[] row = null;
            if (!action.Trim('"').EndsWith(method)) fault = $"Server did not recognize the value of HTTP Header SOAPAction: {action}.";
            else if (method != "GetAirline") fault = $"Unknown method {method}.";
            else if ((row = Table("airlines.csv").Skip(1).FirstOrDefault(r => r[0] == code || r[1] == code)) == null) fault = $"No airline {code}.";
            var content = fault != null
                ? new XElement(soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", fault))
                : new XElement(ns + "GetAirlineResponse", new XElement(ns + "GetAirlineResult",
                    new[] { "icao", "iata", "awb", "name", "country" }.Select((n, i) => new XElement(ns + n, row[i]))));
            Write(resp, fault == null ? 200 : 500, "text/xml",
                new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap), new XElement(soap + "Body", content)), method + "Response.xml");
        }

        // files from data/files by GET or POST; the folder server.xml names takes NTLM
        void Files(HttpListenerContext c, string path, HttpListenerResponse resp)
        {
            string root = Path.GetFullPath(Path.Combine(data, "files")), file = Path.GetFullPath(root + path);
            if (path.StartsWith($"/{config.Element("user").Attribute("folder").Value}/") && !Authorised(c)) return;
            if (!file.StartsWith(root + "/") || !File.Exists(file)) { Write(resp, 404, "text/html", "<html><body>404 Not Found</body></html>"); return; }
            Write(resp, 200, System.Web.MimeMapping.GetMimeMapping(file), File.ReadAllBytes(file), Path.GetFileName(file));
        }

        // NTLM, the scheme httpSource gives its credentials for: negotiate, challenge (one per connection),
        // then the user, domain and NTLM response are checked against server.xml's user
        bool Authorised(HttpListenerContext c)
        {
            // Only an NTLMv1 reply passes: its NT response must equal the 24 bytes NtResponse
            // computes. A client sending an NTLMv2 response gets 401 here, where a Windows server
            // would verify it and let it in.
            string auth = c.Request.Headers["Authorization"] ?? "", peer = c.Request.RemoteEndPoint.ToString(), answer = "NTLM";
            byte[] msg = auth.StartsWith("NTLM ") ? Convert.FromBase64String(auth.Substring(5)) : new byte[12];
            XElement user = config.Element("user");
            string Text(int at) => Encoding.Unicode.GetString(msg, BitConverter.ToInt32(msg, at + 4), BitConverter.ToUInt16(msg, at));
            if (msg[8] == 1)
            {
                var challenge = new byte[8];
                new Random().NextBytes(challenge);
                challenges[peer] = challenge;
                var t2 = new byte[48];
                Encoding.ASCII.GetBytes("NTLMSSP\0\x02").CopyTo(t2, 0);
                BitConverter.GetBytes(48).CopyTo(t2, 16);
                BitConverter.GetBytes(0x201).CopyTo(t2, 20);   // unicode, NTLM
                challenge.CopyTo(t2, 24);
                answer = "NTLM " + Convert.ToBase64String(t2);
            }
            else if (msg[8] == 3 && challenges.TryGetValue(peer, out byte[] ch) && string.Equals(Text(36), user.Attribute("name").Value, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Text(28), user.Attribute("domain").Value, StringComparison.OrdinalIgnoreCase)
                && msg.Skip(BitConverter.ToInt32(msg, 24)).Take(BitConverter.ToUInt16(msg, 20)).SequenceEqual(NtResponse(user.Attribute("password").Value, ch)))
                return true;
            c.Response.AddHeader("WWW-Authenticate", answer);
            Write(c.Response, 401, "text/html", "<html><body>401 Unauthorized</body></html>");
            return false;
        }

        // NTLMv1: the MD4 hash of the password (MD4 is Mono's) as three DES keys over the challenge
        static byte[] NtResponse(string password, byte[] challenge)
        {
            var hash = new byte[21];
            HashAlgorithm.Create("MD4").ComputeHash(Encoding.Unicode.GetBytes(password)).CopyTo(hash, 0);
            return Enumerable.Range(0, 3).SelectMany(k =>
            {
                ulong bits = 0;
                for (int i = 0; i < 7; i++) bits = bits << 8 | hash[k * 7 + i];
                using (var des = DES.Create())
                {
                    des.Mode = CipherMode.ECB;
                    des.Padding = PaddingMode.None;
                    des.Key = Enumerable.Range(0, 8).Select(i => (byte)((bits >> (49 - 7 * i) & 0x7F) << 1)).ToArray();
                    return des.CreateEncryptor().TransformFinalBlock(challenge, 0, 8);
                }
            }).ToArray();
        }
    }
}
