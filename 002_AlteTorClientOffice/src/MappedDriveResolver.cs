/*
 * Gives the UNC form of a path on a mapped network drive (X:\dir\file -> \\server\share\dir\file),
 * reading the drive's remote path from the user's persistent drive mappings in the registry
 * (HKCU\Network\X). Any other path, or a drive without such a mapping, comes back unchanged.
 */
using Microsoft.Win32;

namespace AlteTor.Client.Office
{
    public static class MappedDriveResolver
    {
        public static string ResolveToUNC(string path)
        {
            if (path == null || path.Length < 2 || path[1] != ':')
                return path;
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Network\" + path[0]))
            {
                string remote = k == null ? null : k.GetValue("RemotePath") as string;
                return string.IsNullOrEmpty(remote) ? path : remote.TrimEnd('\\') + path.Substring(2);
            }
        }
    }
}
