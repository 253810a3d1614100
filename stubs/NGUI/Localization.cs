// Stand-in for NGUI's Localization (NGUI UI toolkit): texts by key from Resources/Localization.csv beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads Resources/Localization.csv next to the running assembly on first use. The first row is
/// <c>KEY,English,...</c>; <see cref="language"/> picks a column by its header name.
/// </summary>
public static class Localization
{
    private static readonly object Sync = new object();
    private static string[] _languages;
    private static Dictionary<string, string[]> _texts;
    private static string _language;
    private static int _column;

    /// <summary>
    /// The selected language, kept in PlayerPrefs ("Language") as NGUI does; the file's first
    /// language until one is set.
    /// </summary>
    public static string language
    {
        get
        {
            lock (Sync)
            {
                Load();
                return _language;
            }
        }
        set
        {
            lock (Sync)
            {
                Load();
                _language = value;
                // As NGUI does, the choice is kept for the next start.
                PlayerPrefs.SetString("Language", value);
                // A name the file does not have reads the first language's column.
                _column = Math.Max(0, Array.IndexOf(_languages, value));
            }
            // NGUI's localisation pass: enabled UILocalize components put their key's new text on their label.
            foreach (UILocalize localize in UnityEngine.Object.FindObjectsOfType<UILocalize>())
            {
                localize.OnLocalize();
            }
        }
    }

    /// <summary>
    /// The text of <paramref name="key"/> in the selected language, the first language's when that
    /// cell is empty, or the key itself when the key (or the whole file) is missing.
    /// </summary>
    public static string Get(string key, bool warnIfMissing = true)
    {
        if (key == null)
        {
            return null;
        }
        lock (Sync)
        {
            Load();
            string[] values;
            if (_texts.TryGetValue(key, out values))
            {
                string text = _column < values.Length ? values[_column] : null;
                if (string.IsNullOrEmpty(text) && values.Length > 0)
                {
                    text = values[0];
                }
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            return key;
        }
    }

    private static void Load()
    {
        if (_texts != null)
        {
            return;
        }
        _texts = new Dictionary<string, string[]>();
        _languages = new string[0];
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv");
        if (File.Exists(path))
        {
            List<string[]> rows = ParseCsv(File.ReadAllText(path));
            if (rows.Count > 0)
            {
                _languages = rows[0].AsSpan(1).ToArray();
            }
            for (int i = 1; i < rows.Count; i++)
            {
                string[] row = rows[i];
                if (row[0].Length > 0)
                {
                    _texts.TryAdd(row[0], row.AsSpan(1).ToArray());
                }
            }
        }
        if (_language == null)
        {
            _language = PlayerPrefs.GetString("Language", _languages.Length > 0 ? _languages[0] : "English");
        }
        _column = Math.Max(0, Array.IndexOf(_languages, _language));
    }

    /// <summary>Splits CSV text into rows of fields; quoted fields may hold commas, line breaks and doubled quotes.</summary>
    private static List<string[]> ParseCsv(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                {
                    field.Append(c);
                }
                else if (i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',' || c == '\n')
            {
                fields.Add(field.ToString());
                field.Clear();
                if (c == '\n')
                {
                    rows.Add(fields.ToArray());
                    fields.Clear();
                }
            }
            else if (c != '\r')
            {
                field.Append(c);
            }
        }
        if (field.Length > 0 || fields.Count > 0)
        {
            fields.Add(field.ToString());
            rows.Add(fields.ToArray());
        }
        return rows;
    }
}
