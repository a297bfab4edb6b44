/*
 * Provides string functions for Excel through a COM-visible Add-in Express module. They cover
 * quoting, joining cell values, changing case, building SQL value lists, spelling out and
 * formatting numbers, and splitting personal names. Most public methods accept either a Range or a
 * plain value, unwrapping a Range to its Value first. Several methods build on each other:
 * strXToWords and strXToWordsX use NumberToWords and strXCaps, strXToWords ends in strXFormat, and
 * strXsql quotes through strXq. Loops over r.Cells release each cell's COM wrapper once they are
 * done with it.
 */
namespace AllaRix
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Text;
    using System.Globalization;
    using System.Threading;

    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;
    using AddinExpress.MSO;

    using AllaRix;

    /// <summary>
    /// AutoDual exposes the public methods through a COM class interface, and the ProgId and Guid
    /// identify the class when it is registered.
    /// </summary>
    [
        ClassInterface(ClassInterfaceType.AutoDual),
        Guid("73C938B3-B0F6-425D-8A24-54733AD30A4B"),
        ProgId("DPT.StringFunctions")
    ]
    public class strX : ADXExcelAddinModule
    {
        public strX()
        {
            InitializeComponent();
        }

        #region quotes
        /// <summary>
        /// Turns a Range into the string form of its Value, or any other argument into its
        /// ToString, and then wraps it.
        /// </summary>
        public string strXquote(object r, string quotechar = "\"")
        {
            string sout;
            if (r is Range)
                sout = Convert.ToString(((Range)r).Value);
            else
                sout = r.ToString();

            // sout is a string, so this call binds to the private string overload rather than
            // recursing into this method.
            return strXquote(sout, quotechar);
        }

        private string strXquote(string v, string quotechar = "\"")
        {
            // Opening brackets get their matching closing bracket, and any other quotechar is used
            // on both sides. Example: "(" turns abc into (abc), while "*" gives *abc*.
            switch( quotechar)
            {
                case "(":
                    return "(" + v + ")";
                case "[":
                    return "[" + v + "]";
                case "{":
                    return "{" + v + "}";
                default:
                    return quotechar + v + quotechar;
            }
        }

        /// <summary>
        /// strXqq, strXq and strXb are shortcuts for double quotes, single quotes and round
        /// brackets.
        /// </summary>
        public string strXqq(object value)
        {
            return strXquote(value, "\"");
        }

        public string strXq(object value)
        {
            return strXquote(value, "'");
        }

        public string strXb(object value)
        {
            return strXquote(value, "(");
        }

        #endregion
        #region join
        /// <summary>
        /// Joins the values of all cells in r with sep. A single cell returns just its value, with
        /// no separator handling.
        /// </summary>
        public string strXJoin(Range r, string sep = ",")
        {

            if (r.Rows.Count == 1 && r.Columns.Count == 1)
                return Convert.ToString((object)r.Value);
            else
            {
                string csout = string.Empty;
                foreach (Range cell in r.Cells)
                {
                    // Each value is prefixed with sep. A null value concatenates as nothing, so an
                    // empty cell leaves two separators side by side.
                    csout = csout + sep + cell.Value;
                    // Releasing each cell wrapper here frees its COM reference immediately instead
                    // of waiting for garbage collection.
                    if (Marshal.IsComObject(cell)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                }
                // Removes the leading separator. Example: cells a, b, c give ",a,b,c", which
                // becomes "a,b,c".
                return csout.Substring(sep.Length);
            }
        }

        /// <summary>
        /// Joins the values of joinRange at every position where r holds match. Ranges of different
        /// shape return an empty string.
        /// </summary>
        public string strXJoinIf(Range r, object match, Range joinRange, string sep = ",")
        {
            StringBuilder joinedString = new StringBuilder();
            // ranges should be the same size
            if (r.Rows.Count != joinRange.Rows.Count)
                return string.Empty;
            if (r.Columns.Count != joinRange.Columns.Count)
                return string.Empty;
            Range m = match as Range;
            if (m != null)
                match = m.Value;

            bool fFirst = true;
            // The outer loop runs over columns, so matches are collected down the first column
            // before moving to the next.
            for (int c = 1; c <= r.Columns.Count; c++)
                for (int rw = 1; rw <= r.Rows.Count; rw++)
                {
                    object vo = ((Range)r.Cells[rw, c]).Value;
                    if (vo != null)
                        if (vo.Equals(match))
                        {
                            // The flag places sep only between items, so no separator needs
                            // stripping at the end.
                            if (fFirst)
                                fFirst = false;
                            else
                                joinedString.Append(sep);
                            // this is the join
                            joinedString.Append(((Range)joinRange.Cells[rw, c]).Value);
                        }


                }
            return joinedString.ToString();
        }
        #endregion
        #region caps
        /// <summary>
        /// Changes the case of textString according to a one-letter mode, ignoring the letter's own
        /// case. An unknown mode returns the text unchanged.
        /// </summary>
        public string strXCaps(string textString, string capitaliseMode)
        {
            // empty string is not an error
            if (textString == string.Empty)
                return textString;

            switch (capitaliseMode.ToLower())
            {
                case "l":    // lower
                    textString = textString.ToLower();
                    break;
                case "u":  // upper
                    textString = textString.ToUpper();
                    break;
                case "t":  // title
                    TextInfo ti = Thread.CurrentThread.CurrentCulture.TextInfo;
                    string[] arWords;   // array of words to be capitalised in title case

                    arWords = textString.Split(' ');
                    StringBuilder sb = new StringBuilder();
                    int k = 0;
                    foreach (string word in arWords)
                    {
                        // The listed small words are lowercased wherever they occur, including as
                        // the first word. Example: "a tale of two" becomes "a Tale of Two".
                        switch (word.ToLower())
                        {
                            case "a":
                            case "an":
                            case "and":
                            case "in":
                            case "of":
                            case "by":
                                arWords[k] = word.ToLower();
                                break;
                            default:
                                // ToTitleCase follows the current thread culture and leaves words
                                // written entirely in capitals as they are.
                                arWords[k] = ti.ToTitleCase(word);
                                break;
                        }
                        k++;
                    }
                    textString = string.Join(" ", arWords);
                    break;
                case "c":  // capitalise start of sentence
                    // Only the first character is raised, and the rest of the text is kept exactly
                    // as written.
                    textString = textString.Substring(0, 1).ToUpper() + textString.Substring(1);
                    break;
            }
            return textString;
        }

        #endregion
        #region SQLTools

        /// <summary>
        /// Builds a comma-separated list of SQL literals from the cells of r. Example: 5.5, O'Brien
        /// and an empty cell give 5.5,'O''Brien',NULL.
        /// </summary>
        public string strXsql(Range r)
        {
            string sep = ",";
            string csout = string.Empty;
            foreach (Range cell in r.Cells)
            {
                object vo = cell.Value;

                string substr = string.Empty;
                if (vo == null)
                    substr = "NULL";
                else
                {
                    // cast the object to a string; numbers with a decimal point whatever the culture
                    substr = Convert.ToString(vo, CultureInfo.InvariantCulture);
                    // for numbers, should be no special treatment required
                    if (vo is DateTime)
                    {
                        // Dates become quoted yyyy-MM-dd, so any time of day is dropped.
                        DateTime vdt = (DateTime)vo;
                        substr = strXq(vdt.ToString("yyyy-MM-dd"));
                    }

                    // Embedded single quotes are doubled before wrapping, which keeps the literal
                    // intact inside SQL.
                    if (vo is string)
                        substr = strXq(((string)vo).Replace("'", "''"));
                }


                // Each literal is prefixed with the separator, and the leading one is removed
                // after the loop.
                csout = csout + sep + substr;
                if (Marshal.IsComObject(cell)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
            }

            return csout.Substring(sep.Length);
        }

        #endregion
        #region number tools
        // monoline representation of a number
        public string strXToWords(float number, object format = null, int convertLimit = 0,
            string capitaliseMode = "l",
            object arg1 = null, object arg2 = null, object arg3 = null)
        {
            // Shows number, or its spelled-out form, through a format chosen from format and then
            // filled by strXFormat with the display value as {0} and arg1 to arg3 as {1} to {3}.
            // Example: 3 with convertLimit 10 and format "{0} items" gives "three items".
            object display = number;
            string csFormat = string.Empty;

            if (convertLimit > 0)
            {
                // Only numbers strictly below convertLimit are spelled out. Convert.ToInt32 rounds
                // to the nearest integer with ties to even, so 2.5 reads as two.
                if (number < convertLimit)
                {
                    // convert the number to words
                    display = strXCaps(NumberToWords(Convert.ToInt32(number)), capitaliseMode);
                }
            }

            // apply formatting if required
            if (format != null)
            {

                // A plain value is used as the format string directly. A range is read as a table
                // of formats.
                Range rFormat = format as Range;     // the range of the format
                // string
                if (rFormat == null)
                {
                    csFormat = format.ToString();
                }
                else
                {
                    if (rFormat.Columns.Count == 1)
                    {
                        if (rFormat.Rows.Count == 1)
                        {
                            // only one format, use it
                            csFormat = ((Range)rFormat[1, 1]).Value.ToString();
                        }
                        else
                        {
                            // offset to the string : 0, 1 or more is plural
                            int ioffset = 0;
                            // A single-column range lists formats for zero, one and more in rows 1
                            // to 3, picked by the rounded number.
                            switch (Convert.ToInt32(number))
                            {
                                case 0:
                                    ioffset = 1;
                                    break;
                                case 1:
                                    ioffset = 2;
                                    break;
                                default:
                                    ioffset = 3;
                                    break;
                            }
                            csFormat = ((Range)rFormat[ioffset, 1]).Value.ToString();
                        }
                    }
                    else
                    {
                        // A wider range is searched with an approximate VLookup on its first
                        // column, returning the second column. This needs the first column sorted
                        // ascending, and a number below its first entry raises an error.
                        csFormat = rFormat.Application.WorksheetFunction.VLookup(number, rFormat, 2, true).ToString();
                    }
                }
            }
            // With no format, the raw display value is returned.
            if (csFormat == string.Empty)
                return display.ToString();

            return strXFormat(csFormat, display, arg1, arg2, arg3);

        }

        /// <summary>
        /// Builds a count phrase such as "three cats" from number and the zero, singular and plural
        /// forms, where {n} marks the place of the number. Without {n}, the number and a space come
        /// before the form.
        /// </summary>
        public string strXToWordsX(int number, string capitaliseMode = "l", int convertLimit = 0,
            string PluralForm = "",
            string SingularForm = "",
            string ZeroForm = ""
            )
        {
            string strFormat = string.Empty;
            string strNumber = string.Empty;
            // Only numbers above convertLimit stay as digits, so a number equal to the limit is
            // still spelled out, unlike in strXToWords.
            if ( convertLimit > 0 && number > convertLimit)
                strNumber=number.ToString();
            else 
                strNumber = NumberToWords(number);

            switch (number)
            {
                // Without a ZeroForm, zero reads as "no" with the plural form, so "cats" gives "no
                // cats". With a ZeroForm, {n} in it becomes "zero".
                case 0:
                    if (ZeroForm == string.Empty)
                    {
                        strNumber = "no";
                        strFormat = PluralForm;
                        if (strFormat.Contains("{n}"))
                        {
                            strFormat = strFormat.Replace("{n}", strNumber);
                        }
                        else
                            strFormat = strNumber + " " + strFormat;
                    }
                    else
                       strFormat = ZeroForm.Replace("{n}", strNumber);
                   break;
                // One falls back to PluralForm when SingularForm is empty.
                case 1:
                    if (SingularForm != string.Empty)
                    {
                        strFormat = SingularForm;
                    }
                    else
                        strFormat = PluralForm;
                    if (strFormat.Contains("{n}"))
                    {
                        strFormat = strFormat.Replace("{n}", strNumber);
                    }
                    else
                        strFormat = strNumber + " " + strFormat;
                    break;
                default:
                     // Every other number, negatives included, uses PluralForm. Example: -2 with
                     // "cats" gives "minus two cats".
                     strFormat = PluralForm;
                    if (strFormat.Contains("{n}"))
                    {
                        strFormat = strFormat.Replace("{n}", strNumber);
                    }
                    else
                        strFormat = strNumber + " " + strFormat;
                    break;

            }

            // The mode letters are those of strXCaps, and the default "l" lowercases the whole
            // phrase.
            return strXCaps(strFormat, capitaliseMode);
        }

        /// <summary>
        /// Spells out an integer in words with "and" before the last two digits. Example: 1234
        /// gives "one thousand " and leaves 234, then "two hundred " and 34, then "and
        /// thirty-four".
        /// </summary>
        public string NumberToWords(int number)
        {
            if (number == 0)
                return "zero";

            // Math.Abs of int.MinValue throws OverflowException, so that single value cannot be
            // spelled out.
            if (number < 0)
                return "minus " + NumberToWords(Math.Abs(number));
            string words = "";

            // Millions are the largest unit, so 2000000000 reads as "two thousand million".
            if ((number / 1000000) > 0)
            {
                words += NumberToWords(number / 1000000) + " million ";
                number %= 1000000;
            }
            if ((number / 1000) > 0)
            {
                words += NumberToWords(number / 1000) + " thousand ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += NumberToWords(number / 100) + " hundred ";
                number %= 100;
            }
            if (number > 0)
            {
                // The "and" appears only when a higher unit was written first, so 34 alone stays
                // "thirty-four".
                if (words != "")
                    words += "and ";
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }
            // TrimEnd removes the space left after a round unit. Example: 2000 gives "two
            // thousand".
            return words.TrimEnd();
        }

        /// <summary>
        /// Formats FormatString with up to seven arguments, taking cell values in place of ranges.
        /// </summary>
        public string strXFormat(string FormatString, object arg0 = null, object arg1 = null, object arg2 = null,
            object arg3 = null, object arg4 = null, object arg5 = null, object arg6 = null)
        {
            if (arg0 is Range)
                arg0 = ((Range)arg0).Value;
            if (arg1 is Range)
                arg1 = ((Range)arg1).Value;
            if (arg2 is Range)
                arg2 = ((Range)arg2).Value;
            if (arg3 is Range)
                arg3 = ((Range)arg3).Value;
            if (arg4 is Range)
                arg4 = ((Range)arg4).Value;
            if (arg5 is Range)
                arg5 = ((Range)arg5).Value;
            if (arg6 is Range)
                arg6 = ((Range)arg6).Value;

            // Placeholders run from {0} to {6}. A higher index throws FormatException, and unused
            // arguments are ignored.
            return string.Format(FormatString, arg0, arg1, arg2, arg3, arg4, arg5, arg6);
        }
        #endregion
        #region strXParseName
        // parse a string into its constituent name parts
        // return a array with fields
        //    0     1       2       3      4
        // Title, Fname, Mnames, Lname, Suffix

        public string[,] strXParseName(string fullName)
        {
            // Splits fullName on single spaces into title, first name, middle names, last name and
            // suffix, returned as one row of five columns. Example: "Dr Pablo de Picasso Jr" gives
            // Dr, Pablo, no middle names, de Picasso, Jr.
            string ntitle = string.Empty;
            string fname = string.Empty;
            string lname = string.Empty;
            string mnames = string.Empty;
            string suffix = string.Empty;

            string[] parts = fullName.Split(' ');
            int iFirstPart = 0;
            int iLastPart = parts.Length - 1;
            // pull off the title
            if (NameIsTitle(parts[0]))
            {
                ntitle = parts[0];
                iFirstPart = 1;

            }
            // A recognised final word is taken as the suffix, and the last-name search then starts
            // one word earlier.
            if (NameIsSuffix(parts[iLastPart]))
            {
                suffix = parts[iLastPart--];
            }

            // the lastname always exists
            if (iFirstPart < iLastPart)
            {
                // The first-index check keeps the title from being read as a prefix. A prefix
                // joins the word after it into a two-word last name.
                if (NameIsPrefix(parts[iLastPart - 1]))
                {
                    lname = parts[iLastPart - 1] + " " + parts[iLastPart];
                    iLastPart = iLastPart - 2;
                }
                else
                {
                    lname = parts[iLastPart--];
                }
            }
            else
                lname = parts[iLastPart--];

            // whatever is left will be the firstname
            // there may be multiple "first names"
            if (iFirstPart == iLastPart)
                fname = parts[iFirstPart];

            // With several words left, the first becomes the first name and the rest are joined
            // with single spaces as middle names.
            if (iFirstPart < iLastPart)
            {
                fname = parts[iFirstPart++];
                for (int k = iFirstPart; k <= iLastPart; k++)
                {
                    mnames = mnames + parts[k] + ((k < iLastPart) ? " " : "");


                }
            }

            // A 1x5 array lets a worksheet show the five parts across one row.
            string[,] carOut = new string[1, 5] { { ntitle, fname, mnames, lname, suffix } };
            return carOut;
        }

        /// <summary>
        /// Recognised titles, compared in upper case so any casing matches.
        /// </summary>
        private bool NameIsTitle(string s)
        {
            switch (s.ToUpper())
            {
                case "MR":
                case "MRS":
                case "MISS":
                case "MS":
                case "DR":
                case "PROF":
                case "SIR":
                case "FR":
                case "SR":
                case "BR":
                case "REV":
                case "MASTER":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Words that, placed before the final word, become part of the last name.
        /// </summary>
        private bool NameIsPrefix(string s)
        {
            switch (s.ToUpper())
            {
                // Prefixes that usually run with LAST names.
                // e.g. "de", as in "Pablo de Picasso"
                case "DE":
                case "DI":
                case "DU":
                case "VON":
                case "VAN":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// SR is also in the title list, so one word can count as a title at the start and as a
        /// suffix at the end.
        /// </summary>
        private bool NameIsSuffix(string s)
        {
            switch (s.ToUpper())
            {
                // Suffixes.
                // e.g. "Jr", as in "Cornelius Vanderbilt Jr"
                case "SR":
                case "SNR":
                case "JR":
                case "JNR":
                case "II":
                case "III":
                case "IV":
                    return true;
                default:
                    return false;
            }
        }
        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion

        #region AddinExpress MSO Core
        // =========================================================================
        // Add-in Express automatic code
        // Do not change it manually!!!
        // =========================================================================

        #region  Add-in Express automatic code
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            // COM registration and unregistration of the assembly call these hooks, which defer to
            // the Add-in Express base class.
            ADXExcelAddinModule.ADXExcelAddinRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXExcelAddinModule.ADXExcelAddinUnregister(t);
        }
        #endregion

        #endregion
    }
}
