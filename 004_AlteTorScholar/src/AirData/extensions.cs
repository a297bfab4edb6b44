/*
 * Adds a StringReader helper that skips blank and whitespace-only lines.
 */
using System;
using System.Windows.Forms;
using HtmlAgilityPack;
using System.IO;



namespace AlteTor.Scholar.AirData
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the next non-blank line, trimmed. At the end of input it sets s to an empty
        /// string and returns false, so callers loop until false.
        /// </summary>
        public static bool TryReadLine(this StringReader sr, out string s)
        {
            string t = string.Empty;
            while ((t = sr.ReadLine()) != null)
            {
                t = t.Trim();
                if (t != string.Empty)
                {
                    s = t;
                    return true;
                }
            }
            s = string.Empty;
            return false;
        }
    }
}
