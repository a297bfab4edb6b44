/*
 * Loads a list of colours from a palette file the user picks through Excel's open-file dialog,
 * reading one of two text formats chosen by extension, and derives a palette name from the file
 * name. The colours then become small JPEG tiles, four per colour, in folders beside the palette
 * file, and PalettePicturePath rebuilds those same paths. SelectPalette must succeed first, since
 * it sets PaletteFile, PaletteName and the colour list that the other members read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Microsoft.Office.Interop.Excel;
using AlteTor.Common;


namespace AlteTor.Client.Office
{
    class ColourLovers
    {
        public string PaletteName { get; set; }
        public string PaletteFile { get; set; }
        public _Application ExcelApp { get; set; }

        /// <summary>
        /// Null until a file is parsed, so before that NumColours throws and ColourList returns
        /// null. Each load replaces the list rather than appending to it.
        /// </summary>
        List<Color> mdic;

        public int NumColours { get { return mdic.Count; } }
        public List<Color> ColourList { get { return mdic; } }

        public bool SelectPalette()
        {
            string sFilters = "All Palette files,*.HTML;*.pcp,";
            sFilters += "ColourLovers HTML,*.html,";
            sFilters += "Pineapples Colour Palette,*.pcp,";
            sFilters += "All Files,*.*";
            object result = ExcelApp.GetOpenFilename(sFilters, 1, "Select Colour Palette");
            // A cancelled dialog returns a non-string, so only a chosen path goes on.
            if (result is string)
            {
                PaletteFile = result as string;
                string ext = Path.GetExtension(PaletteFile);

                // The match ignores case, so .HTML takes the HTML parser, while .htm and anything
                // else fall through and clear PaletteFile.
                switch (ext.ToLower())
                {
                    case ".pcp": getPaletteColoursFromPPL(); break;
                    case ".html": getPaletteColoursFromCLHTML(); break;
                    default: PaletteFile = null; return false;
                }
                PaletteName = Path.GetFileNameWithoutExtension(PaletteFile);
                // Keeps the text after the first underscore, so 1234_Sunset gives Sunset and a_b_c
                // gives b_c.
                int p = PaletteName.IndexOf("_");
                if (p >= 0) PaletteName = PaletteName.Substring(p + 1);
                return true;
            }
            else
                return false;
        }

        private void getPaletteColoursFromPPL()
        {
            mdic = new List<Color>();
            using (StreamReader sr = new StreamReader(PaletteFile))
            {
                string l;

                while ((l = sr.ReadLine()) != null)
                {
                    // Lines starting with * and blank lines are skipped, and each other line
                    // yields one colour: either #RRGGBB via FromHtml, or decimal r,g,b, so 255,
                    // 128, 0 gives Color(255,128,0). A line with fewer than three fields or values
                    // outside 0..255 throws.
                    if (!l.StartsWith("*") && l.Trim() != string.Empty)
                    {
               
                        Color c;
                        if (l.StartsWith("#"))
                        {
                            c = System.Drawing.ColorTranslator.FromHtml(l);
                        }
                        else
                        {
                            string[] r = l.Split(',');
                            int red = Convert.ToInt32(r[0]);
                            int green = Convert.ToInt32(r[1]);
                            int blue = Convert.ToInt32(r[2]);
                            c = Color.FromArgb(red, green, blue);
                        }
                        mdic.Add(c);
                    }
                }
            }
        }

        private void getPaletteColoursFromCLHTML()
        {
            mdic = new List<Color>();
            using (StreamReader sr = new StreamReader(PaletteFile))
            {
                string l;

                while ((l = sr.ReadLine()) != null)
                {
                    l = l.Trim();
                    // The text after Hex:, such as FF8800, gets a # prefix if it lacks one. An
                    // empty remainder throws at Substring.
                    if (l.StartsWith("Hex: "))
                    {
                        string hex = string.Empty;
                        hex = l.Substring(5);
                        if (hex.Substring(0, 1) != "#") hex = "#" + hex;
                        mdic.Add(System.Drawing.ColorTranslator.FromHtml(hex));
                    }
                }
            }


        }

        public string PalettePicturePath(Color col, int thickness)
        {
            // For pal\1234_Sunset.html and thickness 2 this builds pal\Sunset\50\ plus the
            // colour's hexColour() text and .jpg. A thickness outside 0..3 adds no subfolder.
            string cp = Path.GetDirectoryName(PaletteFile) + "\\" + PaletteName;

            switch (thickness)
            {
                case 0:
                    cp += "\\Solid";
                    break;
                case 1:
                    cp += "\\25";
                    break;
                case 2:
                    cp += "\\50";
                    break;
                case 3:
                    cp += "\\100";
                    break;
            }
            return cp + "\\" + col.hexColour() + ".jpg";
        }

        // make a bitmap for each colour in that col holder

        public void MakePaletteBitmaps()
        {
            string path = Path.Combine(Path.GetDirectoryName(PaletteFile), PaletteName);
            string pathSolid = Path.Combine(path, "Solid");
            // These folder names must match the ones PalettePicturePath appends, and the first
            // CreateDirectory also creates the palette-name folder.
            if (!Directory.Exists(pathSolid)) Directory.CreateDirectory(pathSolid);

            pathSolid = Path.Combine(path, "25");
            if (!Directory.Exists(pathSolid)) Directory.CreateDirectory(pathSolid);

            pathSolid = Path.Combine(path, "50");
            if (!Directory.Exists(pathSolid)) Directory.CreateDirectory(pathSolid);

            pathSolid = Path.Combine(path, "100");
            if (!Directory.Exists(pathSolid)) Directory.CreateDirectory(pathSolid);

            // Every call rewrites all four images for each colour, so seven colours mean 28 saves.
            foreach (Color col in mdic)
            {
                for (int i = 0; i <= 3; i++)
                {
                    string pp = PalettePicturePath(col, i);
                    drawBlock(pp, col, i);
                }
            }

        }

        private void drawBlock(string fileName, Color col, int thickness)
        {
            //this creates a bitmap of width 10 and the required height, with a white line along the top unless solid
            int h = 0; //height of block
            // Thickness 0 to 3 gives heights 100, 25, 50 and 100. The one white top row then
            // covers 1/25, 1/50 or 1/100 of the tile, so a higher thickness means a thinner line.
            // Any other value leaves h at 0 and the Bitmap constructor throws.
            switch (thickness)
            {
                case 0:
                    h = 100;
                    break;
                case 1:
                    h = 25;
                    break;
                case 2:
                    h = 50;
                    break;
                case 3:
                    h = 100;
                    break;
            }

            using (var myBitmap = new Bitmap(10, h))
            {
                using (var myGraphics = Graphics.FromImage(myBitmap))
                {
                    myGraphics.Clear(col);
                    if (thickness != 0)
                    {
                        var whiteBrush = new SolidBrush(Color.White);

                        var r = new System.Drawing.Rectangle(0, 0, 10, 1);

                        myGraphics.FillRectangle(whiteBrush, r);
                    }
                }
                myBitmap.Save(fileName, ImageFormat.Jpeg);
            }
        }
    }
}
