// Stand-in for the game's engine, which is not part of this code.
// Localised strings. No string table ships with this code, so a string is shown as its key.
using System.Collections.Generic;

namespace Paris.Engine.System.Localisation
{
    public class LocManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static LocManager _singleton;

        private int _currentLanguage;

        public class LanguageInfo
        {
            public LanguageInfo(string languageName)
            {
                LanguageName = languageName;
            }

            public string LanguageName { get; private set; }
        }

        public static LocManager Singleton
        {
            get { return _singleton ?? (_singleton = new LocManager()); }
        }

        /// <summary>The languages there are strings for: only the one the keys are written in.</summary>
        public List<LanguageInfo> LanguageList { get; } = new List<LanguageInfo> { new LanguageInfo("English") };

        /// <summary>Index into LanguageList.</summary>
        public int CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                int language = value >= 0 && value < LanguageList.Count ? value : 0;
                if (language != _currentLanguage)
                    Log.Info("Language: {0}", LanguageList[language].LanguageName);
                _currentLanguage = language;
            }
        }

        public string GetString(string key)
        {
            return key ?? "";
        }
    }
}
