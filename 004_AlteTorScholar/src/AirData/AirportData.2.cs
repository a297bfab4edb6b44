using System;
using System.Runtime.InteropServices;
#region Web Include
using HtmlAgilityPack;
#endregion

namespace AlteTor.Scholar.AirData
{
    [ComVisible(true)]
    [Guid("5B9AEC17-62DA-4481-B719-21186033494A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAirlineData
    {
        string readbyIcao(string FirstLetter);
        string readbyIata(string FirstLetter);
    }

    [ComVisible(true)]
    [Guid("2FD97724-E623-4EB1-B2A6-C28EF715CDAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAirportData
    {
        string readbyIcao(string FirstLetter);
    }

}
