namespace ELDETEC
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Text table for the UI in Japanese, English and Korean. A table is a TextAsset under Resources,
    /// one entry a line: key, jp, eng, kr separated by tabs. Empty lines and lines starting with '#'
    /// are skipped.
    /// </summary>
    public class TranslateManager : Singleton<TranslateManager>
    {
        private Dictionary<string, TranslateText> table = new Dictionary<string, TranslateText>();

        /// <summary>
        /// Replaces the table with the one at the Resources path, e.g. "Texts/game_texts".
        /// </summary>
        public void Read(string path)
        {
            table.Clear();

            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogError("TranslateManager: " + path + " is not found");
                return;
            }

            foreach (var line in asset.text.Split('\n'))
            {
                var row = line.TrimEnd('\r');
                if (row.Length == 0 || row.StartsWith("#"))
                {
                    continue;
                }
                var cols = row.Split('\t');
                if (cols.Length < 4)
                {
                    Debug.LogError("TranslateManager: bad line in " + path + " : " + row);
                    continue;
                }
                table[cols[0]] = new TranslateText(cols[1], cols[2], cols[3]);
            }
        }

        /// <summary>
        /// The text of the key in Config.Language: Japanese gives jp, Korean kr, any other eng.
        /// An unknown key gives the key itself.
        /// </summary>
        public string GetText(string key)
        {
            TranslateText text;
            if (key == null || !table.TryGetValue(key, out text))
            {
                return key;
            }

            switch (Config.Language)
            {
                case SystemLanguage.Japanese:
                    return text.jp;
                case SystemLanguage.Korean:
                    return text.kr;
                default:
                    return text.eng;
            }
        }

        /// <summary>
        /// The scenes' UI Texts hold keys: every Text of the loaded scene, inactive ones too, whose
        /// text is a key of the table gets the key's text.
        /// </summary>
        public void ApplyAllUIText()
        {
            foreach (var uiText in Object.FindObjectsOfType<Text>(true))
            {
                if (uiText.text != null && table.ContainsKey(uiText.text))
                {
                    uiText.text = GetText(uiText.text);
                }
            }
        }
    }
}
