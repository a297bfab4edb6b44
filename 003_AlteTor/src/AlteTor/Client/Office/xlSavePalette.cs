/*
 * Saves the colours of the active chart's series to a palette text file the user chooses.
 * SavePalette takes the active chart from the add-in's Excel application. getPalettePath then asks
 * for a file name and stores it in palettePath, which writePalette reads, so the path must be set
 * before anything is written. If no chart is active or the save dialog is cancelled, no file is
 * written.
 */
using Microsoft.Office.Interop.Excel;
using AlteTor.Client.Office;
using AlteTor.Common;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;


namespace AlteTor.Client.Office
{
    class xlSavePalette
    {
        /// <summary>
        /// Holds the default palette folder at first, and after a confirmed dialog the full file
        /// path that writePalette writes to.
        /// </summary>
        private string palettePath { get; set; }

        public void SavePalette()
        {
            Microsoft.Office.Interop.Excel._Application app = AddinModule.CurrentInstance.ExcelApp;
            Microsoft.Office.Interop.Excel.Chart ch = app.ActiveChart;

            if (ch != null && getPalettePath())
                writePalette(ch);
        }

        private bool getPalettePath()
        {
           palettePath = 
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                + @"\Publication Materials\Palettes";

            // The palette folder under the assembly's directory is created if it is absent, so the
            // save dialog can open there.
            if(!Directory.Exists(palettePath))
                Directory.CreateDirectory(palettePath);

            Microsoft.Office.Interop.Excel._Application app = AddinModule.CurrentInstance.ExcelApp;

            // GetSaveAsFilename returns the chosen path as a string, or the Boolean False when the
            // user cancels. Filter index 1 selects the .pcp filter.
            object o = app.GetSaveAsFilename(palettePath,
                "Pineapples Colour Palettes (*.pcp),*.pcp",
                1,
                "Save Current Chart Palette",
                Type.Missing );

            if(o is string)
            {
                palettePath = o as string;
                return true;
            }
            else
                return false;
        }

        private void writePalette(Chart cht)
        {
            using (StreamWriter outputFile = new StreamWriter(palettePath))
            {
                outputFile.WriteLine("");
                outputFile.WriteLine("* Pineapples Colour Palette");
                outputFile.WriteLine("*");
                outputFile.WriteLine("* Colour entries may be in any of three formats:");
                outputFile.WriteLine("* HEX: #HHHHHH ");
                outputFile.WriteLine("* RGB: nnnnnnn where nnnnnnn is the rgb value");
                outputFile.WriteLine("* RGB triple: rrr,ggg,bbb");
                outputFile.WriteLine("* Lines beginning with * are treated as comments.");
                outputFile.WriteLine("* text on any line after -- is treated as a comment");
                outputFile.WriteLine("* text on any line after a ; is interpreted as the name of the colour");

                SeriesCollection sc = cht.SeriesCollection(Type.Missing) as SeriesCollection;

                foreach(Series s in sc)
                {
                    // Each series is assumed to have a solid color fill
                    Color wColor;

                    // Exactly one colour line is written for each series, in series order.
                    switch (s.Fill.Type)
                    {
                        case Microsoft.Office.Core.MsoFillType.msoFillPicture:
                            // For picture fills the colour comes from the texture. A name
                            // containing a backslash is loaded as an image file, and its top-left
                            // pixel (0,0) is used.
                            string textureName = s.Fill.TextureName;

                            // if the picture is stored in a file by path and name
                            if (textureName.Contains(@"\"))
                            {
                                Bitmap txtImage = Image.FromFile(s.Fill.TextureName) as Bitmap;
                                wColor = txtImage.GetPixel(0, 0);
                            }

                            // if the picture is a pantone texture ( we created that as a colour of name PAN_XXX where XXX is the pantone name)
                            // we need to look within the texture file collection
                            else
                            {
                                // Names starting with PAN_ are loaded as image files from a
                                // subfolder of the palettes directory. Any other name is parsed as
                                // an HTML colour string such as #1F77B4.
                                if (s.Fill.TextureName.Substring(0, 4) == "PAN_")
                                // the palette bitmaps are in a directory
                                {
                                    string pfile=    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                                        + @"\Publication Materials\Palettes\PANTONE\" + s.Fill.TextureName;
                                    Bitmap txtImage = Image.FromFile(pfile) as Bitmap;
                                    wColor = txtImage.GetPixel(0, 0);
                                }
                                else // assume its an html color in the form #HHHHHH
                                {
                                    wColor = ColorTranslator.FromHtml(s.Fill.TextureName);
                                }
                            }
                            break;
                        case Microsoft.Office.Core.MsoFillType.msoFillSolid:
                            // FromOle reads the blue-green-red ordered integer that Office uses,
                            // so a stored value of 255 becomes pure red. Any other fill type falls
                            // to the default case and is read the same way from the fore colour.
                            wColor = ColorTranslator.FromOle(s.Fill.ForeColor.RGB);
                            break;
                        default:
                            wColor = ColorTranslator.FromOle(s.Fill.ForeColor.RGB);
                            break;
                    }


                    // Each colour is written on its own line through the hexColour extension.
                    outputFile.WriteLine(wColor.hexColour());

                }

                outputFile.Close();
            }
       }

    }
}
