/*
 * Turns a Word table into a floating panel fixed at the top or bottom of a page. Each public
 * method chains private steps that change the table's Rows and pass the same table on. Panel makes
 * the rows float with text wrapping and no overlap or page break; InPage or InMargin sets the
 * horizontal anchor and width; Top or Bottom sets the vertical anchor and the gap to the body
 * text. PanelNone only switches text wrapping off again.
 */
using System;
using Word = Microsoft.Office.Interop.Word;

namespace AlteTor.Client.Office
{
    public class PanelManager
    {

        public void PanelNone(Word.Table td)
        {
            td.Rows.WrapAroundText = 0;

        }
        public void PanelBottomPage(Word.Table td)
        {

            Bottom(InPage(Panel(td)));

        }

        public void PanelBottomMargin(Word.Table td)
        {

            Bottom(InMargin(Panel(td)));


        }
        public void PanelTopPage(Word.Table td)
        {
            Top(InPage(Panel(td)));
        }

        public void PanelTopMargin(Word.Table td)
        {
            Top(InMargin(Panel(td)));

        }

        private Word.Table Panel(Word.Table td)
        {


            td.Rows.AllowOverlap = 0;
            td.Rows.WrapAroundText = -1;
            td.Rows.AllowBreakAcrossPages = 0;

            return td;

        }

        private Word.Table Top(Word.Table td)
        {

            Microsoft.Office.Interop.Word.Global gl = new Microsoft.Office.Interop.Word.Global();

            Word.Rows rs = td.Rows;


            rs.VerticalPosition = -999999;
            rs.RelativeVerticalPosition = Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionMargin;

            rs.DistanceTop = gl.CentimetersToPoints(0);
            // A top panel gets half a centimetre of space below it and none above, so body text
            // starts 0.5 cm under it; Bottom mirrors this.
            rs.DistanceBottom = gl.CentimetersToPoints((float)0.5);

            return td;

        }

        private Word.Table Bottom(Word.Table td)
        {
            Microsoft.Office.Interop.Word.Global gl = new Microsoft.Office.Interop.Word.Global();
            Word.Rows rs = td.Rows;
            rs.VerticalPosition = -999997;
            rs.RelativeVerticalPosition = Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionMargin;

            rs.DistanceTop = gl.CentimetersToPoints(0.5F);
            rs.DistanceBottom = gl.CentimetersToPoints(0);

            return td;

        }
        private Word.Table InMargin(Word.Table td)
        {

            Word.Rows rs = td.Rows;
            rs.HorizontalPosition = -999994;
            rs.RelativeHorizontalPosition = Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionMargin;


            td.PreferredWidth = 0;
            rs.DistanceLeft = g.CentimetersToPoints(1);
            rs.DistanceRight = g.CentimetersToPoints(1);

            return td;
        }

        private Word.Table InPage(Word.Table td)
        {
            Word.Rows rs = td.Rows;
            // The table starts 1 cm from the page edge and its preferred width is the page width
            // minus 2 cm, so on a 21 cm (about 595 pt) page it is about 539 pt wide, leaving 1 cm
            // on each side.
            rs.HorizontalPosition = g.CentimetersToPoints(1);
            rs.RelativeHorizontalPosition = Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;


            // try Page setup, col 0, width etc as ppoint
            td.PreferredWidth = td.Range.Sections[1].PageSetup.PageWidth - g.CentimetersToPoints(2);
            rs.DistanceLeft = g.CentimetersToPoints(1);
            rs.DistanceRight = g.CentimetersToPoints(1);


            return td;
        }

        private Microsoft.Office.Interop.Word.Global g
        {
            get
            {
                // Each read creates a new Global object, which is used here only for
                // centimetre-to-point conversion.
                return new Microsoft.Office.Interop.Word.Global();
            }
        }



    }
}
