using System;
using System.Windows.Forms;

namespace AlteTor.Client.Office
{
    internal static class UI
    {
        /// <summary>
        /// Name of the application - used in interactive prompts to user
        /// </summary>
        /// <returns></returns>
        internal static string appName()
        {
            return "AlteTor Office Tools";
        }
        /// <summary>
        /// Display an exclamatory message to the user
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        internal static object Exclaim(string strMsg)
        {
            MessageBox.Show(strMsg, appName(),
            MessageBoxButtons.OK,
            MessageBoxIcon.Exclamation);

            return null;
        }

        /// <summary>
        /// Display a critical error message to the user
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        internal static object Critical(string strMsg)
        {
            MessageBox.Show(strMsg, appName(),
            MessageBoxButtons.OK,
            MessageBoxIcon.Hand);


            return null;
        }

        /// <summary>
        /// Display an informative message ot the user
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        internal static object Inform(string strMsg)
        {
            MessageBox.Show(strMsg, appName(),
            MessageBoxButtons.OK,
            MessageBoxIcon.Asterisk);


            return null;
        }

        /// <summary>
        /// ask for confirmatin and return the reply as an intger according to the DialogResult enum
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        internal static int YesNo(string strMsg)
        {
            return (int)MessageBox.Show(strMsg, appName(),
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question);
        }

        internal static object ErrorHandler(Exception ex, string strcontext)
        {
            string strError = ex.Message;

            try
            {
                Critical(
                      "An error occurred" + Environment.NewLine  +
                      strcontext + ":" + Environment.NewLine + 
                      strError);
            }
            catch
            {
                /* exit the function */
            }
            return null;
        }
   
    }
}
