using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LORBETIA
{
    /// <summary>
    /// One localization file: its culture name and its texts by key.
    /// </summary>
    public class Language
    {
        private readonly string _LanguageCode;
        private readonly Dictionary<string, string> _LocalizedStrings;

        public Language(string languageCode, Dictionary<string, string> localizedStrings)
        {
            _LanguageCode = languageCode;
            _LocalizedStrings = localizedStrings;
        }

        public string GetLanguageCode()
        {
            return _LanguageCode;
        }

        /// <summary>
        /// A key the file has no text for gives the key itself, so a message that is not
        /// translated still shows.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            string text;
            return key != null && _LocalizedStrings.TryGetValue(key, out text) ? text : key;
        }
    }

    /// <summary>
    /// Loads the localization files that ship beside the program, Languages\&lt;culture&gt;.lang, each
    /// line "KEY=text" in UTF-8.
    /// </summary>
    public static class LanguageHelper
    {
        public const string DefaultLanguageCode = "en-US";
        private static readonly string _LanguageFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
        private static List<Language> _Languages = new List<Language>();

        /// <summary>
        /// Throws when no file can be read.
        /// </summary>
        public static void LoadLanguageFiles()
        {
            var languages = new List<Language>();

            foreach (string file in Directory.GetFiles(_LanguageFolder, "*.lang"))
            {
                try
                {
                    var localizedStrings = new Dictionary<string, string>();
                    foreach (string line in File.ReadAllLines(file).Where(line => line.Contains("=")))
                    {
                        localizedStrings[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                    }
                    languages.Add(new Language(Path.GetFileNameWithoutExtension(file), localizedStrings));
                }
                catch (Exception)
                {
                }
            }

            if (languages.Count == 0)
            {
                throw new FileNotFoundException("No localization file could be read.", _LanguageFolder);
            }

            _Languages = languages;
        }

        public static List<Language> GetLanguages()
        {
            return _Languages;
        }

        /// <summary>
        /// The language of the code asked for, else the default one, else any loaded; null only
        /// when none is loaded.
        /// </summary>
        public static Language SelectLanguage(string languageCode)
        {
            return _Languages.FirstOrDefault(language => language.GetLanguageCode() == languageCode)
                ?? _Languages.FirstOrDefault(language => language.GetLanguageCode() == DefaultLanguageCode)
                ?? _Languages.FirstOrDefault();
        }
    }
}
