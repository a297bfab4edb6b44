/*
 * Holds the SendToWord instance it is given, so a view can reach all linking state and actions
 * through one property.
 */
using Excel= Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace AlteTor.Client.Office
{
    public class SendToWordViewModel
    {
        // access to the SendToWord modelwrapper
        public SendToWord SendToWord { get; private set; }
        
       

        // construct with a range
        public SendToWordViewModel(SendToWord stw)
        {
            SendToWord = stw;
            
        }


    }
}
