/*
 * Sets each Word table cell to the width of the header cell in the same column position, with
 * screen redrawing turned off while the cells change.
 */
using Microsoft.Office.Interop.Word;

namespace AlteTor.Client.Office
{

    public class WordTableTools
    {
        public void FixColumns(Table tbl)
        {
            Application app = tbl.Application;
            try
            {
                app.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Row hdrRow = tbl.Rows[1];
                for (int i = 1; i <= hdrRow.Cells.Count; i++)
                {
                    Microsoft.Office.Interop.Word.Cell theCell = hdrRow.Cells[i];
                    // Word collections are 1-based, so j starts at 2 to skip the header; for
                    // example, a body cell 150 wide under a header cell 200 wide becomes 200.
                    for (int j = 2; j <= tbl.Rows.Count; j++)
                    {
                        Microsoft.Office.Interop.Word.Cell otherCell = tbl.Rows[j].Cells[i];
                        if ((otherCell.Width != theCell.Width))
                            otherCell.Width = theCell.Width;
                    }
                }
            }
            catch
            { }
            finally
            {
                // Runs even after an error, so redrawing is always switched back on.
                app.ScreenUpdating = true;
            }
        }
    }
}
