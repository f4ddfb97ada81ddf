using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The texts of the chosen language, read from Resources/Localization/&lt;FileName&gt;.txt. A line
/// starting with "## " names a category; its entries start two lines below the header, and a
/// literal \n in a line is a line break.
/// </summary>
public static class Localization {
    /// <summary>
    /// One file per language index; Options cycles through all ten. Indices 5 to 9 need their own
    /// glyphs, which is why Options pre-renders their option texts.
    /// </summary>
    private static readonly string[] files = { "en", "es", "fr", "de", "pt", "ru", "ja", "ko", "zh_hans", "zh_hant" };

    private static string[] data;
    private static Dictionary<string, int> categories;

    public static string FileName(int _lang) {
        return files[_lang];
    }

    /// <summary>
    /// The device's language index, English when the device speaks none of the ten.
    /// </summary>
    public static int GetLang() {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        if (culture.TwoLetterISOLanguageName == "zh") {
            return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? 9 : 8;
        }
        int lang = System.Array.IndexOf(files, culture.TwoLetterISOLanguageName);
        return lang < 0 ? 0 : lang;
    }

    /// <summary>
    /// (Re)loads the texts of the language chosen in the options, or of the device's one while
    /// the options have none (-1) or are not loaded yet.
    /// </summary>
    public static void Initialize() {
        int lang = Options.language != null && Options.language.content != -1 ? Options.language.content : GetLang();

        TextAsset resource = Resources.Load("Localization/" + FileName(lang)) as TextAsset;
        data = resource.text.Split('\n');
        categories = new Dictionary<string, int>();
        for (int i = 0; i < data.Length; i++) {
            data[i] = data[i].Replace("\\n", "\n").TrimEnd();
            if (data[i].StartsWith("## ")) {
                categories[data[i].Substring(3)] = i + 2;
            }
        }
    }

    /// <summary>
    /// Entry _index (from 0) of category _section. With _capital the first letter is upper-cased;
    /// false gives the text as written, for texts that go inside other texts. An unknown category
    /// gives an empty text.
    /// </summary>
    public static string GetText(string _section, int _index, bool _capital = true) {
        if (data == null) {
            Initialize();
        }

        int pos;
        if (_section == null || !categories.TryGetValue(_section, out pos) || pos + _index < 0 || pos + _index >= data.Length) {
            return string.Empty;
        }

        string text = data[pos + _index];
        if (_capital && text.Length > 0) {
            text = char.ToUpper(text[0]) + text.Substring(1);
        }
        return text;
    }
}
