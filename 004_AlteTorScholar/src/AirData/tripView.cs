/*
 * Drives an embedded browser through the itinerary and expense pages of one reservation and
 * collects the results in an Itin XML document. getData seeds the document, stores the calling
 * Galileo, opens the itinerary page and blocks in ShowDialog. Each DocumentCompleted event picks
 * its step from the URL of the loaded page. The itinerary page is scraped by VTScraper and then
 * the expense page is requested, and a passenger chooser redirects to one passenger's expense
 * page. The expense page is parsed into Ticket elements; on success the document is handed to
 * Galileo and the dialog closes with OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using HtmlAgilityPack;
using System.IO;

using System.Xml;

using System.ComponentModel.Design;


namespace AlteTor.Scholar.AirData
{
    class tripView : Form
    {
        /// <summary>
        /// Placeholders are, in order: action, reservation locator and surname.
        /// </summary>
        const string galileo = "https://www.viewtrip.com/?action={0}&rloc={1}&lastname={2}";

        public tripView()
        {
            InitializeComponent();
        }

        System.Xml.XmlDocument XmlResult { get; set; }
        Galileo ThisGalileo { get; set; }


        public DialogResult getData(Galileo g)
        {
            XmlResult = new System.Xml.XmlDocument();
            // Tickets and Flights must exist before scraping, because both scrapers append to them
            // through SelectSingleNode without creating them.
            XmlResult.LoadXml("<Itin gds=\"G\"><Tickets/><Flights/></Itin>");
            ThisGalileo = g;
            Text = makeCaption("loading itinerary");

            string startUrl = string.Format(galileo, "Itin", ThisGalileo.ReservationID, ThisGalileo.Traveller);
            webBrowser1.Url = new Uri(startUrl);

            // ShowDialog blocks until a handler closes the form. The result is OK after the
            // expense page is parsed and Cancel when the not-found page loads. Closing the window
            // by hand also gives Cancel.
            ShowDialog();
            return DialogResult;
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                // This is an exact match, so only the itinerary URL without a query string starts
                // the itinerary scrape.
                if (e.Url.ToString() == "https://www.viewtrip.com/Itin.aspx")
                {
                    Text = makeCaption("gathering flight details");
                    scrapeItinerary();
                    Text = makeCaption("loading expense details");
                    string expense = string.Format(galileo, "eer", ThisGalileo.ReservationID, ThisGalileo.Traveller);
                    // The expense page is asked for with the same locator and surname but the
                    // action eer. Its result arrives in a later DocumentCompleted event.
                    webBrowser1.Navigate(expense);
                }
                else if (e.Url.ToString().StartsWith("https://www.viewtrip.com/exp.aspx"))
                {
                    scrapeMultiExpense();
                }
                else if (e.Url.ToString().StartsWith("https://www.viewtrip.com/Expense.aspx"))
                {
                    Text = makeCaption("gathering expense details");
                    // False means scrapeExpense either navigated to one passenger's page or found
                    // nothing to pick. Either way the dialog stays open.
                    bool result = scrapeExpense();
                    if (result)
                    {
                        Console.WriteLine(XmlResult.OuterXml);
                        Text = makeCaption("completed - closing");
                        ThisGalileo.XmlResult = XmlResult;
                        DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
                else if (e.Url.ToString().StartsWith("https://www.viewtrip.com/VTItinNotFound.aspx"))
                {
                    Text = makeCaption("Not found");
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
            catch (Exception ex)
            {
                string caption = makeCaption("Error loading itinerary details");

                webBrowser1.Navigate("about:blank");
                string meg = string.Format("<html><body><P> Error: itinerary={0}<br/>Traveller={1}<br/>Firstname={2}</P><PRE>{3}</PRE><PRE>{4}</PRE><P>Itinerary Tool Version: {5}</P></body></html>",
                    ThisGalileo.ReservationID, ThisGalileo.Traveller, ThisGalileo.TravellerFirstName,
                    ex.Message, ex.StackTrace, Application.ProductVersion);
                webBrowser1.DocumentText = meg;
            }
        }

        /// <summary>
        /// Reads ThisGalileo, so it can only be called after getData has stored the caller.
        /// </summary>
        string makeCaption(string context)
        {
            string caption = string.Format("Itinerary Information: Revn {0} for {1}, {2}: {3}...", ThisGalileo.ReservationID,
                ThisGalileo.Traveller, ThisGalileo.TravellerFirstName, context);
            return caption;
        }

        /// <summary>
        /// Loads the browser's current HTML and stores what VTScraper returns, which is the same
        /// document with the flight and agent data added.
        /// </summary>
        private void scrapeItinerary()
        {
            HtmlDocument o_html = new HtmlDocument();
            o_html.LoadHtml(webBrowser1.DocumentText);
            XmlResult = VTScraper.scrapeItinerary(o_html, XmlResult);
        }

        /// <summary>
        /// Navigates to the expense page for the first option of the passenger selector, using the
        /// option value, after entity decoding, as the query part.
        /// </summary>
        private void scrapeMultiExpense()
        {
            HtmlDocument o_html = new HtmlDocument();
            o_html.LoadHtml(webBrowser1.DocumentText);

            HtmlNodeCollection expenseLinks = o_html.DocumentNode.SelectNodes(@"//select[@id=""selPax""]/option");
            foreach (HtmlNode link in expenseLinks)
            {
                webBrowser1.Navigate(string.Format(@"https://www.viewtrip.com/Expense.aspx{0}", 
                    HtmlEntity.DeEntitize(link.GetAttributeValue("value", ""))));
                return;
            }
        }

        private bool scrapeExpense()
        {
            HtmlDocument o_html = new HtmlDocument();
            o_html.LoadHtml(webBrowser1.DocumentText);

            // Without an expenses div the page is a passenger chooser. The code first looks for an
            // option whose following text equals "surname, first name", ignoring case. Failing
            // that, it goes to the single option that starts with the surname, if there is exactly
            // one.
            HtmlNode expenseTable = o_html.DocumentNode.SelectSingleNode(@"//td[@id=""tdExpenses""]/div");
            if (expenseTable == null)
            {
                HtmlNodeCollection expenseLinks = o_html.DocumentNode.SelectNodes(@"//select[@id=""selPax""]/option");
                
                int travellerCount = 0;
                foreach (HtmlNode link in expenseLinks)
                {
                    // With Traveller "SURNAME" and first name "FIRST", the option text must read
                    // "surname, first" once lowercased.
                    if (link.NextSibling.InnerText.ToLower() == (ThisGalileo.Traveller + ", " + ThisGalileo.TravellerFirstName).ToLower())
                    {
                        webBrowser1.Navigate(string.Format(@"https://www.viewtrip.com/Expense.aspx{0}", 
                            HtmlEntity.DeEntitize(link.GetAttributeValue("value", ""))));
                        return false;
                    }

                    if (link.NextSibling.InnerText.ToLower().StartsWith(ThisGalileo.Traveller.ToLower()))
                        travellerCount++;
                }
                // A count of zero or of more than one means no safe pick. The method returns false
                // without navigating and the dialog stays on this page.
                if (travellerCount == 1)
                    foreach (HtmlNode link in expenseLinks)
                    {
                        if (link.NextSibling.InnerText.ToLower().StartsWith(ThisGalileo.Traveller.ToLower()))
                        {
                            webBrowser1.Navigate(string.Format(@"https://www.viewtrip.com/Expense.aspx{0}", 
                                HtmlEntity.DeEntitize(link.GetAttributeValue("value", ""))));
                            return false;
                        }
                    }
                return false;
            }
            HtmlNode n = expenseTable;
            while (n.ChildNodes.Count == 1)
            {
                n = n.ChildNodes[0];
            }

            // Each child of the first child of the expenses div is one text block. Blocks starting
            // "Trip Cost" hold the trip total, and blocks starting "Date" hold one ticket's
            // details.
            foreach (HtmlNode nn in expenseTable.ChildNodes.First().ChildNodes)
            {
                string line = nn.InnerText.Trim();
                Console.WriteLine(line);
                if (line.StartsWith("Trip Cost"))
                {
                    parseTripCost(line);
                }
                if (line.StartsWith("Date"))
                {
                    parseExpenseBlock(line);
                }
            }
            return true;
        }

        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string url = e.Url.ToString().ToLower();
            // When ShowAds is false, any navigation whose lowercased URL contains either of the
            // two fragments below is cancelled. All other navigations proceed.
            if (!ThisGalileo.ShowAds)
            {
                if (url.Contains("adserver"))
                {
                    e.Cancel = true;
                    return;
                }
                if (url.Contains("yieldoptimiser"))
                {
                    e.Cancel = true;
                    return;
                }
            }
            e.Cancel = false;
            return;
        }

        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
        }

        private void webBrowser1_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
        }



        /// <summary>
        /// The first non-blank line is the label and the second holds currency and amount. For
        /// example, "EUR 123.45" gives curr "EUR" and cost "123.45" on the root element. The second
        /// line needs at least four characters.
        /// </summary>
        private void parseTripCost(string s)
        {
            string curr = string.Empty;
            string cost = string.Empty;
            string line = string.Empty;

            // Character 160 is the no-break space. Turning it into a plain space lets the fixed
            // positions and exact text checks below match.
            char c160 = (char)160;
            s = s.Replace(c160, ' ');

            StringReader sr = new StringReader(s);
            if (!sr.TryReadLine(out line))
                return;

            if (sr.TryReadLine(out line))
            {
                curr = line.Substring(0, 3);
                cost = line.Substring(4);
                XmlResult.DocumentElement.SetAttribute("cost", cost);
                XmlResult.DocumentElement.SetAttribute("curr", curr);
            }
        }

        /// <summary>
        /// A state machine runs over the lines of one expense block. "Ready" waits for "Date" and
        /// clears the fields. The empty state waits for a label (Amount or Trip Cost, e-Ticket,
        /// Airfare) and moves to the state that reads the next line as that label's value. After
        /// the airfare line it expects a Total line, then the fare total, which completes one
        /// Ticket element and returns to Ready.
        /// </summary>
        private void parseExpenseBlock(string s)
        {
            string line = string.Empty;
            string passenger = string.Empty;
            string airline = string.Empty;
            string eTicket = string.Empty;
            string farecurr = string.Empty;
            string totalfare = string.Empty;
            string airfare = string.Empty;
            string totaltax = string.Empty;
            string taxdetail = string.Empty;
            string state;

            char c160 = (char)160;
            s = s.Replace(c160, ' ');

            StringReader sr = new StringReader(s);
            state = "Ready";
            while (sr.TryReadLine(out line))
            {
                switch (state)
                {
                    case "AfterAmount":
                        // The first ten characters are the passenger field and the rest is the
                        // airline. A line shorter than ten characters throws, and the exception is
                        // caught by the DocumentCompleted handler.
                        passenger = line.Substring(0, 10);
                        airline = line.Substring(10);
                        state = "";
                        break;
                    case "AftereTkt":
                        eTicket = line;
                        state = "";
                        break;
                    case "AfterAirfare":
                        // Text before the tax label is the airfare. totaltax and taxdetail are cut
                        // from the text after the label, around its first '.'. taxdetail stops at
                        // its first space.
                        int ix = line.IndexOf("Taxes, fees and surcharges");

                        if (ix >= 0)
                        {
                            airfare = line.Substring(0, ix).Trim();
                            line = line.Substring(ix + "Taxes, fees and surcharges".Length);
                            totaltax = line.Substring(0, line.IndexOf(".") + 2);
                            taxdetail = line.Substring(line.IndexOf(".") + 3);
                            if (taxdetail.Contains(" "))
                                taxdetail = taxdetail.Substring(0, taxdetail.IndexOf(" "));
                        }
                        state = "AfterTaxes";
                        break;
                    case "AfterTaxes":
                        // Lines are skipped until one contains "Total ", and the first six
                        // characters are then dropped. "Total EUR" leaves "EUR", a three-letter
                        // currency. "Total Due" leaves "Due", so the currency is taken from the
                        // next line instead.
                        if (!line.Contains("Total "))
                            break;
                        line = line.Substring(6).Trim();
                        if (line.Length == 3 && line.ToLower() != "due")
                        {
                            farecurr = line;
                            state = "AfterAirfareTotal";
                            break;
                        }
                        state = "CurrencySingleLine";
                        break;
                    case "CurrencySingleLine":
                        farecurr = line;
                        state = "AfterAirfareTotal";
                        break;
                    case "AfterAirfareTotal":
                        totalfare = line;
                        // When the e-ticket text is longer than the fare total, a tail of the
                        // total's length is cut off. A 20-character eTicket with a 6-character
                        // total keeps its first 14 characters.
                        if (eTicket.Length > totalfare.Length)
                            eTicket = eTicket.Substring(0, eTicket.Length - totalfare.Length);
                        XmlElement xmlTicket = XmlResult.CreateElement("Ticket");
                        xmlTicket.SetAttribute("airline", airline);
                        xmlTicket.SetAttribute("eTicket", eTicket);
                        xmlTicket.SetAttribute("farecurr", farecurr);
                        xmlTicket.SetAttribute("totalfare", totalfare);
                        xmlTicket.SetAttribute("airfare", airfare);
                        xmlTicket.SetAttribute("totaltax", totaltax);
                        xmlTicket.SetAttribute("taxdetail", taxdetail);
                        XmlResult.DocumentElement.SelectSingleNode("//Tickets").AppendChild(xmlTicket);
                        state = "Ready";
                        break;
                    case "Ready":
                        if (line == "Date")
                        {
                            passenger = string.Empty;
                            airline = string.Empty;
                            eTicket = string.Empty;
                            farecurr = string.Empty;
                            totalfare = string.Empty;
                            airfare = string.Empty;
                            totaltax = string.Empty;
                            taxdetail = string.Empty;
                            state = "";
                        }
                        break;
                    case "":
                        switch (line)
                        {
                            case "Trip Cost":
                            case "Amount":
                                state = "AfterAmount";
                                break;
                            case "e-Ticket":
                                state = "AftereTkt";
                                break;
                            case "Airfare":
                                state = "AfterAirfare";
                                break;
                            case "":
                                break;
                            default:
                                break;
                        }
                        break;
                }
                Console.WriteLine(line);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout: one browser fills an 884x562 client area, with handlers wired for its
        /// four events, and the icon comes from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(tripView));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(884, 562);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
            this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
            this.webBrowser1.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(this.webBrowser1_ProgressChanged);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 562);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "tripView";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Scholar Itinerary Information...";
            this.ResumeLayout(false);
        }

        private WebBrowser webBrowser1;
        private System.ComponentModel.IContainer components;
    }
}
