/*
 * Gives COM clients, through the Altetor.COMFactory ProgId, a way to get a DocumentDataSource by
 * passing any object to DocumentDataSource.getDocumentDataSource and returning its result
 * unchanged.
 */
namespace AlteTor.COMProxy.Common {
    using System;
    using System.Runtime.InteropServices;
    using AlteTor.Common;
    using AlteTor.Comms;
    [Guid("0AF73709-8162-47A2-857C-256414EBE0AB")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ICOMFactory))]
    [ProgId("Altetor.COMFactory")]
    public class ComFactory : ICOMFactory {
        public DocumentDataSource getDocumentDataSource(object ds) {
            return DocumentDataSource.getDocumentDataSource(ds);
        }
    }
}
