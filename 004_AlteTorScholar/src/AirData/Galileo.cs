/*
 * Exposes a COM object that holds the lookup inputs (reservation ID, traveller surname and first
 * name, and an ad-blocking flag) and runs the itinerary dialog. GetData opens a modal tripView,
 * which fills XmlResult only after both the itinerary and the expense pages have been parsed.
 * ItineraryXml then returns that document as text.
 */
using System;
using System.Windows.Forms;
using HtmlAgilityPack;

using System.Runtime.InteropServices;
using System.Xml;

namespace AlteTor.Scholar.AirData
{
    [ComVisible(true)]
    [Guid("2D771EB0-075A-4008-949F-E0D517107F7D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IReservationData))]
    [ProgId("ScholarServices.Galileo")]
    public class Galileo : IReservationData
    {
        public string ReservationID { get; set; }
        public string Traveller { get; set; }
        public string TravellerFirstName { get; set; }
        internal XmlDocument XmlResult { get; set; }
        public bool ShowAds { get; set; }

        private tripView tv = new tripView();

        public Galileo()
        {
            ShowAds = true;
            ReservationID = string.Empty;
            Traveller = string.Empty;
            TravellerFirstName = string.Empty;
        }

        /// <summary>
        /// XmlResult is assigned only by tripView on success. Before a successful GetData it is
        /// null, and reading this property throws.
        /// </summary>
        public string ItineraryXml
        {
            get
            {
                return XmlResult.OuterXml;
            }
        }

        public bool GetData()
        {
            // Each call uses a fresh dialog that is disposed on exit. Only an OK result counts as
            // success; a cancelled or closed dialog returns false.
            using (tripView dialog = new tripView())
            {
                DialogResult result = dialog.getData(this);
                if (result == DialogResult.OK)
                    return true;
            }
            return false;
        }

        private HtmlDocument getVTpage(string page)
        {
            string url = string.Format("https://www.viewtrip.com/?action={0}&rloc={1}&lastname={2}", page, ReservationID, Traveller);
            return webUtilities.getGetResponsePage(url);
        }
    }
}
