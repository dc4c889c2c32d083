using System;
using System.IO;
using System.Linq;

namespace LORBETIA
{
    /// <summary>
    /// The user's choices kept between runs: the language code.
    /// </summary>
    public class UserSettings
    {
        private string _UserLanguageCode;

        public UserSettings(string userLanguageCode)
        {
            _UserLanguageCode = userLanguageCode;
        }

        public string UserLanguageCode
        {
            get { return _UserLanguageCode; }
        }

        public void SetUserLanguageCode(string newUserLanguageCode)
        {
            _UserLanguageCode = newUserLanguageCode;
        }
    }

    /// <summary>
    /// Keeps the user settings in UserSettings.ini in the program's folder, one "key=value" a line.
    /// </summary>
    public static class UserSettingsHelper
    {
        private static readonly string _UserSettingsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserSettings.ini");
        private const string _UserLanguageCodeKey = "UserLanguageCode=";
        private static UserSettings _UserSettings = null;

        /// <summary>
        /// Creates the file with the default language when it is missing. When it can be neither
        /// read nor created, GetUserSettings gives null.
        /// </summary>
        public static void LoadUserSettings()
        {
            try
            {
                if (!File.Exists(_UserSettingsFilePath))
                {
                    UpdateUserSettingsFile(new UserSettings(LanguageHelper.DefaultLanguageCode));
                }

                string languageCode = File.ReadAllLines(_UserSettingsFilePath).Where(line => line.StartsWith(_UserLanguageCodeKey)).Select(line => line.Substring(_UserLanguageCodeKey.Length)).FirstOrDefault();
                _UserSettings = new UserSettings(languageCode);
            }
            catch (Exception)
            {
                _UserSettings = null;
            }
        }

        public static UserSettings GetUserSettings()
        {
            return _UserSettings;
        }

        public static void RemoveUserSettingsFile()
        {
            File.Delete(_UserSettingsFilePath);
        }

        public static void UpdateUserSettingsFile(UserSettings userSettings)
        {
            File.WriteAllText(_UserSettingsFilePath, _UserLanguageCodeKey + userSettings.UserLanguageCode + Environment.NewLine);
        }
    }
}
