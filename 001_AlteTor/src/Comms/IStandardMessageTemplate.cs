/*
 * Declares the COM contract for a message template. Resolve fills it from an IDocumentDataSource
 * to produce a StandardMessage. The template also carries To, From, Subject and Body, a base
 * folder, an attachment mask and a numeric format code.
 */
using System;
using System.Runtime.InteropServices;

using AlteTor.Common;

namespace AlteTor.Comms
{
    [ComVisible(true)]
    [GuidAttribute("8A1910AF-CA81-4551-A452-072EDC09DADF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    
    public interface IStandardMessageTemplate
    {
        string To { get; set; }
        string From { get; set; }
        string Subject { get; set; }
        string Body { get; set; }

        string BaseFolder { get; set; }

        string AttachmentMask { get; set; }
        
        Int32 TemplateFormat { get; set; }


        StandardMessage Resolve(IDocumentDataSource ds);

        void PassIDocSource(IDocumentDataSource ds);

        string StringFromIDocSource(IDocumentDataSource ds);

    }
}
