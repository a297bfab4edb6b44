/*
 * Itinerary wraps a list of Flight that is created in the constructor and never reassigned, so
 * Flights is never null; Flight declares no members.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using HtmlAgilityPack;

using System.ComponentModel.Design;

namespace AlteTor.Scholar.AirData
{
    class Itinerary
    {
        List<Flight> flights_;

        public Itinerary()
        {
            flights_ = new List<Flight>();
        }

        public List<Flight> Flights { get { return flights_; } }
    }

    class Flight
    {
        public Flight()
        {

        }
    }
}
