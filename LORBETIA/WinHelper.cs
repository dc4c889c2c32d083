/*
 * Shows DevExpress XtraMessageBox dialogs in four forms (information, warning, error and a yes/no
 * question), each with its own icon.
 */
using System.Windows.Forms;

namespace LORBETIA
{
    public static class WinHelper
    {
        /// <summary>
        /// A null, empty or whitespace title is replaced by a localized caption taken from
        /// Program.AppActiveLanguage. Before a language is set, that field is null and the call
        /// throws NullReferenceException.
        /// </summary>
        public static void ShowMessageBoxInformation(string message, string title = "")
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                title = Program.AppActiveLanguage.GetLocalizedString("MSG_Information");
            }

            DevExpress.XtraEditors.XtraMessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static void ShowMessageBoxWarning(string message, string title = "")
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                title = Program.AppActiveLanguage.GetLocalizedString("MSG_Warning");
            }

            DevExpress.XtraEditors.XtraMessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowMessageBoxError(string message, string title = "")
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                title = Program.AppActiveLanguage.GetLocalizedString("MSG_Error");
            }

            DevExpress.XtraEditors.XtraMessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Uses the "MSG_Question" caption by default.
        /// </summary>
        public static bool ShowMessageBoxQuestion(string message, string title = "")
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                title = Program.AppActiveLanguage.GetLocalizedString("MSG_Question");
            }

            // Returns true only for Yes; any other result gives false.
            return DevExpress.XtraEditors.XtraMessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
