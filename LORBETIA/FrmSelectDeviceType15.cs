/*
 * Builds the start window in code: each device button creates a new window of its type and shows
 * it modally, and the language list switches Program's active language and this window's title at
 * once.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace LORBETIA
{
    /// <summary>
    /// The window Main opens: a button for each device the program can set up, and the loaded
    /// languages, of which the picked one is saved and used by the device windows opened after.
    /// </summary>
    public class FrmSelectDeviceType15 : XtraForm
    {
        internal readonly ComboBox _Language;

        public FrmSelectDeviceType15()
        {
            ShowTitle();
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var panel = new FlowLayoutPanel { AutoSize = true, Padding = new Padding(20) };
            panel.Controls.Add(DeviceButton("LORBETIA", () => new FrmLorbetiaApp()));
            panel.Controls.Add(DeviceButton("TALMETRA", () => new FrmTalmetraApp()));
            _Language = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            _Language.Items.AddRange(LanguageHelper.GetLanguages().Select(language => language.GetLanguageCode()).ToArray());
            // The current language is selected before the handler below is attached, so opening
            // the window does not call SetLanguage.
            _Language.SelectedItem = Program.AppActiveLanguage.GetLanguageCode();
            _Language.SelectedIndexChanged += (sender, e) => { Program.SetLanguage((string)_Language.SelectedItem); ShowTitle(); };
            panel.Controls.Add(_Language);
            Controls.Add(panel);
        }

        private void ShowTitle()
        {
            Text = Program.AppActiveLanguage.GetLocalizedString("FRM_SelectDeviceType") + " " + Program.GetVersion();
        }

        private Button DeviceButton(string deviceName, Func<Form> createWindow)
        {
            var button = new Button { Text = deviceName, Width = 160, Height = 60 };
            button.Click += (sender, e) =>
            {
                // A new window is created for each click, shown modally with this window as owner
                // and disposed when it closes, so no device state carries over between openings.
                using (Form window = createWindow())
                {
                    window.ShowDialog(this);
                }
            };
            return button;
        }
    }
}
