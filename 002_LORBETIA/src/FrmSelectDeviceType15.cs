using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace LORBETIA
{
    /// <summary>
    /// The window Main opens: a button for each device the program can set up.
    /// </summary>
    public class FrmSelectDeviceType15 : XtraForm
    {
        public FrmSelectDeviceType15()
        {
            Text = Program.AppActiveLanguage.GetLocalizedString("FRM_SelectDeviceType") + " " + Program.GetVersion();
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var panel = new FlowLayoutPanel { AutoSize = true, Padding = new Padding(20) };
            panel.Controls.Add(DeviceButton("LORBETIA", () => new FrmLorbetiaApp()));
            panel.Controls.Add(DeviceButton("TALMETRA", () => new FrmTalmetraApp()));
            Controls.Add(panel);
        }

        private Button DeviceButton(string deviceName, Func<Form> createWindow)
        {
            var button = new Button { Text = deviceName, Width = 160, Height = 60 };
            button.Click += (sender, e) =>
            {
                using (Form window = createWindow())
                {
                    window.ShowDialog(this);
                }
            };
            return button;
        }
    }
}
