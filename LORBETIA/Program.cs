/*
 * Starts the application. A machine-wide named mutex stops a second copy from running. Visual
 * styles and DevExpress skins are set up, user settings and language files are loaded, and a main
 * form picked by AppDeviceVersiyon is run. Settings must load before the language, because the
 * language code is read from them. The loaded settings, active language and culture are kept in
 * public static fields that other code reads, and SetLanguage can be called later to switch and
 * save the language.
 */
using System;
using System.Reflection;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.XtraEditors;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;



namespace LORBETIA
{
    internal static class Program
    {
        /// <summary>
        /// Used as the mutex name; the "Global\\" prefix puts the mutex in the machine-wide
        /// namespace, so a copy running in another user session also counts as already running.
        /// </summary>
        private static readonly string _AppGuid = "741db5c4-1727-4e8e-bc27-0147f176b6d6";
        /// <summary>
        /// Picks the form that Main runs; 15 takes the last branch, and a value that matches no
        /// branch lets Main return without showing any form.
        /// </summary>
        private static readonly int AppDeviceVersiyon = 15;
        /// <summary>
        /// Null until Main has loaded the language files; WinHelper reads this for its default
        /// captions, so it must be set before those helpers are called without a title.
        /// </summary>
        public static Language AppActiveLanguage = null;
        public static UserSettings AppUserSettings = null;
        public static CultureInfo AppCultureInfo = null;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for COM-based features such as dialogs
        /// and the clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // check if another instance already running
            using (Mutex mutex = new Mutex(false, "Global\\" + _AppGuid))
            {
                // A timeout of 0 tests the mutex without blocking, and false means another process
                // owns it. Because Application.Run sits inside this using block, the mutex stays
                // owned for the whole run.
                if (!mutex.WaitOne(0, false))
                {
                    System.Windows.Forms.MessageBox.Show("This application is already running.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    return;
                }

                // set visual styles
                Application.EnableVisualStyles();
                // Must be called before the first window is created, or Windows Forms throws
                // InvalidOperationException.
                Application.SetCompatibleTextRenderingDefault(false);
                BonusSkins.Register();
                SkinManager.EnableFormSkins();
                SkinManager.EnableMdiFormSkins();

                // load user settings
                LoadUserSettings();

                // Checked before any language is loaded, so the message is hard-coded in English.
                if (AppUserSettings == null)
                {
                    System.Windows.Forms.MessageBox.Show("User settings could not be found or created!", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    System.Environment.Exit(0);
                }

                try
                {
                    //Load language files
                    LoadDefaultLanguage();

                    if (AppActiveLanguage == null)
                    {
                        // Sends a null language into the same catch block as an exception thrown
                        // while loading.
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    // Deletes the stored settings before exiting, so the restart asked for in the
                    // message begins without them.
                    UserSettingsHelper.RemoveUserSettingsFile();
                    System.Windows.Forms.MessageBox.Show("Localization files could not be found or corrupted! Please restart the program. If this error occurs more than once reinstall the application!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    System.Environment.Exit(0);
                }

                // run application                
                if (AppDeviceVersiyon == 1)
                {
                    Application.Run(new FrmEtorApp());
                }
                else if (AppDeviceVersiyon == 2)
                {
                    Application.Run(new FrmLorbetiaApp());
                }
                else if (AppDeviceVersiyon == 3)
                {
                    Application.Run(new FrmSelectDeviceType3());
                }
                else if (AppDeviceVersiyon == 4)
                {
                    Application.Run(new FrmTalmetraApp());
                }
                else if (AppDeviceVersiyon == 5)
                {
                    Application.Run(new FrmSelectDeviceType5());
                }
                else if (AppDeviceVersiyon == 6)
                {
                    Application.Run(new FrmSelectDeviceType6());
                }
                else if (AppDeviceVersiyon == 7)
                {
                    Application.Run(new FrmSelectDeviceType7());
                }

                else if (AppDeviceVersiyon == 15)
                {
                    Application.Run(new FrmSelectDeviceType15());
                }
            }
        }

        private static void LoadUserSettings()
        {
            UserSettingsHelper.LoadUserSettings();
            AppUserSettings = UserSettingsHelper.GetUserSettings();
        }

        private static void LoadDefaultLanguage()
        {
            LanguageHelper.LoadLanguageFiles();
            // Dereferences AppUserSettings, so it depends on the null check that Main makes before
            // calling it.
            SetLanguage(AppUserSettings.UserLanguageCode);
        }

        /// <summary>
        /// Shows an error and ends the process when no language matches the code. Otherwise it sets
        /// the culture and writes the code into the settings file, so the choice is kept on the
        /// next start.
        /// </summary>
        public static void SetLanguage(string languageCode)
        {
            AppActiveLanguage = LanguageHelper.SelectLanguage(languageCode);

            if (AppActiveLanguage == null)
            {
                System.Windows.Forms.MessageBox.Show("Could not find any language file to run the application. User setings may be corrupted in UserSettings.ini file. Please go to your installation directory to remove UserSettings.ini file.\n\nIf you are still getting this error message please reinstall the software.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                Environment.Exit(0);
            }

            // The culture comes from the resolved language's own code, while the next line stores
            // the code that was passed in.
            AppCultureInfo = new CultureInfo(AppActiveLanguage.GetLanguageCode());
            AppUserSettings.SetUserLanguageCode(languageCode);
            UserSettingsHelper.UpdateUserSettingsFile(AppUserSettings);
        }

        public static string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor + "." + Assembly.GetExecutingAssembly().GetName().Version.Build;
        }
    }
}
