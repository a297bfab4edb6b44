/*
 * Declares the dual COM interface that every data source exposes: a Reset and MoveNext cursor, a
 * Count, and field lookup either by name or, under a separate method name, by index.
 */
using System;
using System.Runtime.InteropServices;
namespace AlteTor.Common
{
    [ComVisible(true)]
    [GuidAttribute("E425B467-A15D-4351-9003-3154CFD1C344")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDocumentDataSource
    {
        bool Create 
      {
          get; set;
           
        }

        int Count
        {
            get;
        }

      Object Current
      {
          get;
      }


      void Reset();

      bool MoveNext();

      Object getValue(String name);

      Object getValueByIndex(int index);
              
    }
}
