/*
 * Declares the COM contract that ties a template, a data source and a renderer together.
 * MakeMessages takes no arguments, so these three properties are the only inputs it receives.
 */
using System.Runtime.InteropServices;
using AlteTor.Common;

namespace AlteTor.Comms.Email
{
    [ComVisible(true)]
    [GuidAttribute("2D24EF2A-F8EC-4773-840C-09A45D300FFF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMessageMaker
    {
        StandardMessageTemplate Template { get; set; }

        DocumentDataSource DataSource { get; set; }

        IMessageRenderer PrimaryRenderer { get; set; }
        
        void MakeMessages();

    }
}
