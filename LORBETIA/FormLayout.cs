using System;
using System.Windows.Forms;

namespace LORBETIA
{
    /// <summary>
    /// The plain layout the device windows are built from in code: rows of a localized label and a
    /// control, and buttons whose errors are shown localized.
    /// </summary>
    internal static class FormLayout
    {
        internal static string Localized(string key)
        {
            return Program.AppActiveLanguage.GetLocalizedString(key);
        }

        internal static TableLayoutPanel NewTable()
        {
            return new TableLayoutPanel { ColumnCount = 2, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
        }

        internal static T AddRow<T>(TableLayoutPanel table, string key, T control) where T : Control
        {
            table.Controls.Add(new Label { Text = Localized(key), AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            return control;
        }

        internal static TextBox AddTextRow(TableLayoutPanel table, string key, bool readOnly = false)
        {
            return AddRow(table, key, new TextBox { ReadOnly = readOnly, Width = 200 });
        }

        internal static Button NewButton(string key, Action action)
        {
            var button = new Button { Text = Localized(key), AutoSize = true };
            button.Click += (sender, e) => Run(action);
            return button;
        }

        /// <summary>
        /// A link's or a parser's error is shown as a localized message; the libraries throw
        /// message keys such as MSG_ERR_SocketException.
        /// </summary>
        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                WinHelper.ShowMessageBoxError(Localized(ex.Message));
            }
        }
    }
}
