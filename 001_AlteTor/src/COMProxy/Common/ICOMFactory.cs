/*
 * Declares the dual COM interface through which COM clients ask for a data-source wrapper around
 * an object such as an ADO recordset.
 */
using System;
using System.Runtime.InteropServices;
using ADODB;
using AlteTor.Common;

namespace AlteTor.COMProxy.Common
{
    [ComVisible(true)]
    [GuidAttribute("4A20101F-B189-4461-B3AC-585803496966")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICOMFactory
    {
        DocumentDataSource getDocumentDataSource(Object ds);
    }
}
