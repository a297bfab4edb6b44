/*
 * Declares event handler types, hidden from COM, for web client status changes and credential
 * prompts, where the out retry flag answers whether to try again.
 */
using System.Runtime.InteropServices;

namespace AlteTor.Comms.Web
{
    [ComVisible(false)]
    public delegate void ProxyCredentialsRequiredEventHandler(object sender, out bool retry);

    [ComVisible(false)]
    public delegate void CredentialsRequiredEventHandler(object sender, out bool retry);
    [ComVisible(false)]
    public delegate void StatusChangeEventHandler(object sender, string status);
};
