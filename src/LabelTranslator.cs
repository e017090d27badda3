using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class LabelTranslatorEntry {

    public string Scene { get; set; }
    /// <summary>
    ///  Label.XmlTag
    /// </summary>
    public string Label { get; set; }
    public string Text { get; set; }

    public string English { get; set; }

    public String Key
    {
        get
        {
            // Parts are joined with no separator. Scene "AB" with Label "C" and Scene "A" with
            // Label "BC" give the same key for the same Text.
            return Scene + Label + Text;
        }
    }

}

/// <summary>
/// Keeps track of all labels in the game. After loading a level the Translations dictionary
/// should contain all the level's labels.
/// </summary>
public static class LabelTranslator
{
    public static string fileName = "labels.txt";
    public static string exportFileName = "missingLabels.csv";

    public static Dictionary<String, String> Translations { get; set; }
    public static Dictionary<String, LabelTranslatorEntry> Labels { get; set; }
    public static HashSet<String> MissingLabels = new HashSet<string>();

    public static String LastLoadedLevel { get; set; }
   

    static LabelTranslator()
    {
		// Capacity is reserved up front for a large label set.
		Labels = new Dictionary<string, LabelTranslatorEntry> (13000);
        // Runs once, on first use of the class. With no saved SETTINGS_LANG the language is null
        // and LoadLabels falls back to the system language, then English.
        LoadLabels(PlayerPrefs.GetString("SETTINGS_LANG", null));
    }

    /// <summary>
    /// Used by the LabelEditor. 
    /// </summary>
    /// <param name="lblName"></param>
    /// <param name="value"></param>
    public static void RegisterText(String lblName, String value, String english)
    {
        if (!String.IsNullOrEmpty(value))
        {
            var label = new LabelTranslatorEntry
            {
                Label = lblName,
                Scene = Application.loadedLevelName != "EmptyScene" ? Application.loadedLevelName : LastLoadedLevel ?? "No Scene",
                Text = value, English = english
            };

            // The first registration of a key wins. The export is rewritten only when a new key is
            // added.
            if (!Labels.ContainsKey(label.Key))
            {
                Labels[label.Key] = label;
                SaveMissingLabels();
            }
        }
    }

    /// <summary>
    /// Saves all the labels in the Labels dictionary to exportFileName.
    /// </summary>
    public static void SaveMissingLabels()
    {
		// Rewrites the whole file on every call, one row per label, holding only the Text column.
		using (var writer = new CsvFileWriter(exportFileName))
		{
			var row = new CsvRow();
            foreach (var entry in Labels.Values)
            {
                row = new CsvRow();
                row.Add(entry.Text);

                writer.WriteRow(row);
            }
		}	
    }


    /// <summary>
    /// Retrieve a translation by looking up key in the translations dictionary. 
    /// The additional arguments are internally merged into the string with string.format()
    /// </summary>
    /// <param name="key"></param>
    /// <returns>the translation, or key if it is not found</returns>
    public static String Translate(string key, object arg0 = null, object arg1 = null, object arg2 = null)
    {
        if (key == null)
        {
            return null;
        }

        // Lookups ignore case and surrounding spaces, matching how LoadLabels stores its keys. On
        // a miss the caller's key is returned unchanged.
        string lookupKey = key.Trim().ToUpper();

        if(Translations.ContainsKey(lookupKey))
            return (arg0 == null && arg1 == null && arg2 == null) ? Translations[lookupKey] : String.Format(Translations[lookupKey], arg0, arg1, arg2);

        return key;
    }


    public static void LoadLabels(String language)
    {
        Translations = new Dictionary<string, string>();

        String text = XmlGameEntity.GetXmlRepositoryText<LabelCsvForParse>();
        var stream = new MemoryStream(Encoding.UTF8.GetBytes(text));
        using (var reader = new CsvFileReader(stream))
        {

            int defaultLanguageColumn = -1;
            int thisLanguageColumn = -1;
            CsvRow header = new CsvRow();

            // read the header
            reader.ReadRow(header);

            int keyIndex = header.IndexOf("Key");
            if (keyIndex != -1)
            {
                defaultLanguageColumn = keyIndex;
            }

            // Column choice falls back in order: requested language, system language name,
            // English.
            if (language != null)    thisLanguageColumn = header.IndexOf(language);

            // ios might not know the specific PlayerPrefs, so we try some default. In editor its always null.
            if (thisLanguageColumn == -1)
                thisLanguageColumn = header.IndexOf(Application.systemLanguage.ToString());

            int englishIndex = header.IndexOf("English");

            // text with value null or '' for thisLanguageColumn fallsback to the English version
            if (thisLanguageColumn == -1)
                thisLanguageColumn = englishIndex;   


            CsvRow row = new CsvRow();

            while (reader.ReadRow(row))
            {
                // A row too short for the chosen column, or with an empty cell there, uses the
                // English text.
                string localized = row.Count > thisLanguageColumn ? row[thisLanguageColumn] : null;
                // A later row with the same normalized key overwrites an earlier one.
                Translations[row[defaultLanguageColumn].Trim().ToUpper()] = String.IsNullOrEmpty(localized) ? row[englishIndex] : localized;
            }
        }
    }
}
