/*
 * Keeps the current language in static state, seeded from the device language, and lets callers
 * override it and test for Japanese.
 */
namespace ELDETEC
{
    using UnityEngine;
    using UnityEngine.UI;

    public class Config : Singleton<Config>
    {
        private static SystemLanguage _language = Application.systemLanguage;
        public static SystemLanguage Language
        {
            get {
                return _language;
            }
        }
        /// <summary>
        /// No notification is raised; readers see the new value only when they next read Language.
        /// </summary>
        public static void ChangeLanguage(SystemLanguage lang)
        {
            _language = lang;
        }

        public static string androidAppId;
        public static string iOSAppId;

        public static bool IsJP()
        {
            return _language == SystemLanguage.Japanese;
        }

        public static bool IsUseCircleCorrect()
        {
            return _language == SystemLanguage.Japanese;
        }
    }
}
