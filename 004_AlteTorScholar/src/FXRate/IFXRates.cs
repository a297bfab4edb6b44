/*
 * COM-visible dual interface for exchange-rate queries: a month and year range in four integer
 * properties, Reset, AddCurrency taking a currency code, and GetFX returning a string.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
#region Web Include
using HtmlAgilityPack;
#endregion
namespace AlteTor.Scholar.FXRate
{
    [ComVisible(true)]
    [Guid("361C7047-63A8-434A-B912-59F52DBBD94C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]

    public interface IFXRates
    {
        void Reset();
        string AddCurrency(string CurrencyCode);
        int FromMonth { get; set; }
        int FromYear { get; set; }
        int ToMonth { get; set; }
        int ToYear { get; set; }

        string GetFX();
    }
}
