/*
 * COM-visible dual interface for reservation lookup: callers set the reservation ID and traveller
 * name properties, call GetData for a success flag, and read the read-only ItineraryXml string.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using HtmlAgilityPack;
using System.Xml.XPath;
using System.Resources;

namespace AlteTor.Scholar.AirData
{
    [ComVisible(true)]
    [Guid("127A7091-A2BE-4AC7-AD64-49731B5AE404")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IReservationData
    {
        string ReservationID { get; set; }
        string Traveller { get; set; }
        string TravellerFirstName { get; set; }
        string ItineraryXml { get; }
        bool ShowAds { get; set; }
        bool GetData();
    }
}
