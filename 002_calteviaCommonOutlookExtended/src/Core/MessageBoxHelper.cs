/*
 * Shows modal WinForms message boxes that share one title, each kind with its own fixed buttons
 * and icon.
 */
using System.Windows.Forms;

namespace caltevia.Common.Core
{
    /// <summary>
    /// WinForms message boxes that all carry the same title, which the add-in sets at startup.
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// Static and read at each call, so a change applies to every box shown afterwards.
        /// </summary>
        public static string MessageBoxTitle { get; set; }

        public static bool ShowYesNo(string message, MessageBoxIcon icon = MessageBoxIcon.Question)
        {
            // True only when the user picks Yes; any other result gives false.
            return MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.YesNo, icon) == DialogResult.Yes;
        }

        public static void ShowInfo(string message)
        {
            MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
