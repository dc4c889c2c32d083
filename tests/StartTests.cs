/*
 * Tests startup and language handling by calling Program's private startup steps through
 * reflection, in Main's order: user settings first, then the default language. The settings file
 * and the Languages folder are expected in the base directory. Program state and the settings file
 * carry over to later tests, so each test that switches language sets English back at the end.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace LORBETIA.Tests
{
    public class StartTests
    {
        private static readonly string _Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// What Main does before it opens a window: the settings, then the default language.
        /// </summary>
        internal static void Start()
        {
            // GetMethod returns null if the method is renamed or its binding changes, and Invoke
            // would then throw NullReferenceException.
            typeof(Program).GetMethod("LoadUserSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.NotNull(Program.AppUserSettings);
            typeof(Program).GetMethod("LoadDefaultLanguage", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void FreshStartCreatesTheSettingsAndTurkishPickedInTheSelectionWindowIsKept()
        {
            UserSettingsHelper.RemoveUserSettingsFile();
            Start();
            Assert.Equal("en-US", Program.AppActiveLanguage.GetLanguageCode());
            // A fresh start writes the settings file with English as its stored language.
            Assert.Contains("=en-US", File.ReadAllText(Path.Combine(_Folder, "UserSettings.ini")));

            using (var window = new FrmSelectDeviceType15())
            {
                Assert.Equal("en-US", window._Language.SelectedItem);
                // Selecting the language applies it at once: the title is translated, the file is
                // rewritten and the culture changes, all checked below.
                window._Language.SelectedItem = "tr-TR";
                Assert.StartsWith("Cihaz seçin", window.Text);
            }
            Assert.Contains("=tr-TR", File.ReadAllText(Path.Combine(_Folder, "UserSettings.ini")));
            Assert.Equal("tr-TR", Program.AppCultureInfo.Name);
            Assert.Equal("Hata", Program.AppActiveLanguage.GetLocalizedString("MSG_Error"));
            // A key with no translation comes back as the key itself.
            Assert.Equal("MSG_ERR_Unknown", Program.AppActiveLanguage.GetLocalizedString("MSG_ERR_Unknown"));

            Start();
            Assert.Equal("tr-TR", Program.AppActiveLanguage.GetLanguageCode());
            Program.SetLanguage("en-US");
        }

        [Fact]
        public void UnknownCodeFallsBackToEnglishAndIsSavedAsAsked()
        {
            Start();
            Program.SetLanguage("xx-XX");
            Assert.Equal("en-US", Program.AppActiveLanguage.GetLanguageCode());
            Assert.Equal("Error", Program.AppActiveLanguage.GetLocalizedString("MSG_Error"));
            // The unknown code is stored as asked, while the active language falls back to
            // English.
            Assert.Contains("=xx-XX", File.ReadAllText(Path.Combine(_Folder, "UserSettings.ini")));
            Program.SetLanguage("en-US");
        }

        [Fact]
        public void NoLocalizationFilesFailTheLoad()
        {
            string languages = Path.Combine(_Folder, "Languages");
            // Hiding the folder makes loading fail with an IOException or a subclass. The finally
            // block moves the folder back so later tests find it.
            Directory.Move(languages, languages + ".hidden");
            try
            {
                Assert.ThrowsAny<IOException>(() => LanguageHelper.LoadLanguageFiles());
            }
            finally
            {
                Directory.Move(languages + ".hidden", languages);
            }
        }
    }
}
