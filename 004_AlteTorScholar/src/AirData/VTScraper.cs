/*
 * Parses a downloaded itinerary page into the Itin XML document in two passes. The first pass
 * finds the javascript block holding sojern_data and stores the agent IATA code on the root. It
 * then turns each object of its air_segments array into a numbered Flight element under Flights,
 * with one attribute per key/value line. If no flights were found, Flights is marked notFound and
 * the method returns. Otherwise each dtstart span is climbed to the block containing the flight
 * header, the text is normalised, and carrier name, confirmation number and departure time are
 * added to the matching Flight.
 */
using System;
using System.Linq;
using HtmlAgilityPack;
using System.IO;


namespace AlteTor.Scholar.AirData
{
	public class VTScraper
	{
		public VTScraper() { }

		public static System.Xml.XmlDocument scrapeItinerary(HtmlDocument html, System.Xml.XmlDocument XmlResult)
		{
			HtmlNodeCollection scripts = html.DocumentNode.SelectNodes( @"//script[@language=""javascript""]");

			// SelectNodes yields null when nothing matches, and the empty fallback turns that into
			// zero iterations.
			foreach (HtmlNode s in scripts?.Nodes() ?? Enumerable.Empty<HtmlNode>())
			{
				string ss = s.InnerText;
				if (ss.Contains("sojern_data = {"))
				{
					bool infltinfo = false;
					System.Xml.XmlElement xflight = null;
					int leg = 0;
					StringReader sr = new StringReader(s.InnerText);
					// The block is read line by line. Until the air_segments line appears, only
					// the agent code is looked for. After it, "{" opens a new Flight, "}" is
					// ignored, and any other line is a key/value pair.
					while ((ss = sr.ReadLine()) != null)
					{
						ss = ss.Trim();
						if (!infltinfo)
						{
							if (ss.Contains("travelport_iata"))
							{
								ss=ss.Replace("\"", "").Replace(",", "").Trim();
								string iata= ss.Substring(ss.IndexOf(":") + 1).Trim();
								XmlResult.DocumentElement.SetAttribute("agentIata", iata);
							}
							if (ss.Contains("\"air_segments\" : ["))
								infltinfo = true;
						}
						else
							switch (ss)
							{
								case "}":
									break;
								case "{":
									xflight = XmlResult.CreateElement("Flight");
									xflight.SetAttribute("leg", (++leg).ToString());
									XmlResult.DocumentElement.SelectSingleNode("//Flights").AppendChild(xflight);
									break;
								default:
									// Quotes and commas are removed before splitting on ':'. A
									// line "flight_number":"123", gives two parts. A time such as
									// "departure_time":"14:05", gives three parts, and its value
									// is rejoined as 14:05.
									string[] keyvalue = ss.Replace("\"", "").Replace(",", "").Split(new char[] { ':' });
									if(keyvalue.Length==2)
										xflight.SetAttribute(keyvalue[0], keyvalue[1]);
									if (keyvalue.Length == 3)
										xflight.SetAttribute(keyvalue[0], keyvalue[1]+":"+keyvalue[2]);

									break;
							}
					}
				}
			}
			System.Console.WriteLine(XmlResult.OuterXml);

			System.Xml.XmlElement xf = XmlResult.DocumentElement.SelectSingleNode("//Flights") as System.Xml.XmlElement;
			// notFound tells the caller that the script gave no segments, and the detail pass is
			// skipped.
			if (xf.ChildNodes.Count == 0)
			{
				xf.SetAttribute("notFound", "true");
				return XmlResult;
			}


			scripts = html.DocumentNode.SelectNodes(@"//table[@class=""infoPrintBorder""]");
			foreach (HtmlNode nn in scripts ?? Enumerable.Empty<HtmlNode>())
			{
				System.Console.Write(nn.InnerText);
			}
			scripts = html.DocumentNode.SelectNodes(@"//span[@class=""dtstart""]");
			if (scripts == null)
			{
				xf.SetAttribute("detailNotFound", "true");
				return XmlResult;
			}
			foreach (HtmlNode s in scripts)
			{
				HtmlNode nn = s;

				// Parents are climbed until the node's text includes the flight header, so nn
				// covers the whole flight panel and not just the date span.
				while (!nn.InnerText.Contains("[ Flight ] "))
				{
					nn = nn.ParentNode;
				}
				System.Console.WriteLine(nn.InnerText);

				string line = nn.InnerText;
				// Runs of spaces and spaces beside line breaks are collapsed, so lines can be
				// compared whole. The label split over two lines is joined into "Confirmation
				// Number".
				line=line.Replace("&nbsp;"," ");
				while (line.Contains("  "))
					line = line.Replace("  ", " ");
				while (line.Contains(" \r\n"))
					line = line.Replace(" \r\n", "\r\n");
				while (line.Contains("\r\n "))
					line = line.Replace("\r\n ", "\r\n");

				while (line.Contains("Confirmation\r\nNumber"))
					line = line.Replace("Confirmation\r\nNumber", "Confirmation Number");

				System.Console.Write(line);
				StringReader sr = new StringReader(line);
				System.Xml.XmlElement xflight=null;
				while (Extensions.TryReadLine(sr, out line))
				{
					System.Console.WriteLine(line);
					if (line.StartsWith("[ Flight ]"))
					{
						// For a header like "[ Flight ] Example Air (XY) Flight # 123 ...",
						// carrier_name is the text between the header and "(". carrier_code is the
						// two characters after "(", and flight_number is the first word after "#".
						int paren = line.IndexOf("(");
						int fnum = line.IndexOf("#");
						int cname = "[ Flight ]".Length;
						string carrier_name = line.Substring(cname, paren - cname).Trim();
						string carrier_code = line.Substring(paren + 1, 2);
						string flight_number = line.Substring(fnum + 1).Trim().Split(' ')[0];

						// The carrier code and flight number must match attributes written in the
						// first pass. If none matches, xflight stays null and the following
						// labelled lines are read but not stored.
						xflight = (System.Xml.XmlElement)XmlResult.SelectSingleNode(
						   string.Format("//Flight[@carrier_code=\"{0}\" and @flight_number=\"{1}\"]", carrier_code, flight_number));

						if (xflight != null)
							xflight.SetAttribute("carrier_name", carrier_name);
					}
					if (line.EndsWith("Confirmation Number:"))
					{
						line = sr.ReadLine();
						if (xflight != null)
							xflight.SetAttribute("confirmation_number", line);
					}
					// A time is appended only if departure_date has no T yet. The text up to two
					// characters past the first space is parsed: "2:30 PM Mon" gives "2:30 PM",
					// which becomes T14:30.
					if (line == "Depart:")
					{
						line = sr.ReadLine();
						if (xflight != null)
						{
							string dd = xflight.GetAttribute("departure_date");
							if (!dd.Contains("T"))
							{
								string hhmmp = line.Substring(0, line.IndexOf(" ") + 3);
								hhmmp = DateTime.Parse(hhmmp).ToString("HH:mm");
								xflight.SetAttribute("departure_date", dd + "T" + hhmmp);
							}
						}
					}
					if (line == "Arrive:")
					{
						line = sr.ReadLine();
						string ad = string.Empty;

						if (xflight != null)
						{
							ad = xflight.GetAttribute("arrival_date");
						}

						if (!ad.Contains("T"))
						{
							string hhmmp = line.Substring(0, line.IndexOf(" ") + 2);
						}
					}
				}
			}
			System.Console.WriteLine("End scrape itinerary");
			return XmlResult;
		}

	}


}
