// Stand-in for the Honeti I18N localisation library: key=value language files read from Resources/Languages/<code>.txt.
using System.Collections.Generic;
using UnityEngine;

namespace Honeti
{
    public class I18N
    {
        static I18N _instance;
        public static I18N instance => _instance ??= new I18N();

        // Language codes; each names the file Resources/Languages/<code>.txt. The first is the default.
        public List<string> _availableLangs = new List<string> { "en", "es", "ja" };
        readonly Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>();

        // The choice lives in PlayerPrefs, so it survives a restart.
        string CurrentLang()
        {
            var l = PlayerPrefs.GetString("Language", "");
            return _availableLangs.Contains(l) ? l : _availableLangs[0];
        }

        public void setLanguage(string lang)
        {
            if (!_availableLangs.Contains(lang)) return;
            PlayerPrefs.SetString("Language", lang);
            PlayerPrefs.Save();
        }

        public string getValue(string key)
        {
            var lang = CurrentLang();
            if (!_texts.TryGetValue(lang, out var table))
            {
                _texts[lang] = table = new Dictionary<string, string>();
                var asset = Resources.Load<TextAsset>("Languages/" + lang);
                foreach (var line in asset == null ? new string[0] : asset.text.Split('\n'))
                {
                    int i = line.IndexOf('=');
                    if (i > 0 && !line.StartsWith("#")) table[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r');
                }
            }
            return table.TryGetValue(key.TrimStart('^'), out var text) ? text : key;
        }
    }
}
