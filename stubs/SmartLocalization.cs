// Stand-in for SmartLocalization: LanguageManager reading Resources/SmartLocalizationLanguage/Language.<code>.resx beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization {
    public sealed class LanguageManager {
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance {
            get {
                if (instance == null) { instance = new LanguageManager(); instance.ChangeLanguage("en"); }
                return instance;
            }
        }

        internal static void Drop() => instance = null;

        // A code with no file keeps the language loaded before.
        public void ChangeLanguage(string languageCode) {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "SmartLocalizationLanguage", "Language." + languageCode + ".resx");
            if (!File.Exists(path)) { Debug.Log("SmartLocalization: no language file " + path); return; }
            var loaded = new Dictionary<string, string>();
            foreach (var data in XDocument.Load(path).Descendants())
                if (data.Name.LocalName == "data" && data.Attribute("name") != null)
                    loaded[data.Attribute("name").Value] = (string)data.Element(data.Name.Namespace + "value") ?? "";
            texts = loaded;
        }

        // A missing key gives the key itself: the gap shows on screen instead of hiding as blank text.
        public string GetTextValue(string key) => texts.TryGetValue(key, out var value) ? value : key;
    }
}
