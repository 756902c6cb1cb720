using System.Collections.Generic;
using System.Text;
using UnityEngine;
using EvmeLia.LanguageManager;
using EvmeLia.LanguageManager.Importer.Editor.CSVImporter;

/// <summary>
/// Localisation service: reads the language file that the CSVParseSetup in Resources names into
/// LanguageData (key -> {language identifier -> text}) and answers texts for the current language.
/// Not a MonoBehaviour, so it is usable from any Awake, before any scene object has started.
/// </summary>
public class LS_LocalizationManager
{
    private const string LANGUAGE_ENGLISH = "en";
    private const string LANGUAGE_GERMAN = "de";

    private static LS_LocalizationManager s_Instance;

    /// <summary>
    /// key -> language data, filled once from the language file
    /// </summary>
    private readonly Dictionary<string, LanguageData> m_Data = new Dictionary<string, LanguageData>();

    /// <summary>
    /// the shared instance, created and loaded on first use
    /// </summary>
    public static LS_LocalizationManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new LS_LocalizationManager();
                s_Instance.Load(CSVParseSetup.GetSetup());
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// the shared instance, same as <see cref="instance"/>
    /// </summary>
    public static LS_LocalizationManager Instance()
    {
        return instance;
    }

    /// <summary>
    /// language identifier of the current language: German if the system language is German,
    /// English otherwise
    /// </summary>
    private string CurrentLanguage
    {
        get
        {
            return Application.systemLanguage == SystemLanguage.German ? LANGUAGE_GERMAN : LANGUAGE_ENGLISH;
        }
    }

    /// <summary>
    /// text of the key in the current language; the key itself if the file has no text for it,
    /// never null
    /// </summary>
    public string GetText(string key)
    {
        LanguageData data;
        string text;
        if (key != null && m_Data.TryGetValue(key, out data) && data.Data.TryGetValue(CurrentLanguage, out text) && !string.IsNullOrEmpty(text))
        {
            return text;
        }
        return key ?? string.Empty;
    }

    /// <summary>
    /// reads the language file of the setup: language identifiers in the identifier row from the
    /// identifier column on, keys in the key column from the key row on; both locations are
    /// zero-based row and column indices (see DataLocation)
    /// </summary>
    private void Load(CSVParseSetup setup)
    {
        if (setup == null || setup.CSVFileToParse == null)
        {
            Debug.LogWarning("LS_LocalizationManager: no CSVParseSetup with a language file found in resources, texts show their keys.");
            return;
        }

        List<List<string>> rows = ParseCSV(setup.CSVFileToParse.text, setup.Seperator);

        DataLocation ids = setup.LanguageIdentifiers;
        DataLocation keys = setup.TranslationKeys;
        if (ids.rowNr >= rows.Count)
        {
            Debug.LogWarning("LS_LocalizationManager: language file has no row " + ids.rowNr + " with language identifiers.");
            return;
        }

        // column index -> language identifier
        Dictionary<int, string> languages = new Dictionary<int, string>();
        List<string> idRow = rows[ids.rowNr];
        for (int c = ids.columnNr; c < idRow.Count; c++)
        {
            string id = idRow[c].Trim();
            if (id.Length > 0)
            {
                languages[c] = id;
            }
        }

        for (int r = keys.rowNr; r < rows.Count; r++)
        {
            List<string> row = rows[r];
            if (keys.columnNr >= row.Count)
            {
                continue;
            }
            string key = row[keys.columnNr].Trim();
            if (key.Length == 0)
            {
                continue;
            }

            LanguageData data = new LanguageData();
            data.Key = key;
            data.Data = new Dictionary<string, string>();
            foreach (KeyValuePair<int, string> language in languages)
            {
                data.Data[language.Value] = language.Key < row.Count ? row[language.Key] : string.Empty;
            }
            m_Data[key] = data;
        }
    }

    /// <summary>
    /// splits csv text into rows of cells; a cell in double quotes may hold the separator, line
    /// breaks and doubled quotes
    /// </summary>
    private static List<List<string>> ParseCSV(string text, char separator)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;

        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else
                {
                    cell.Append(ch);
                }
            }
            else if (ch == '"')
            {
                quoted = true;
            }
            else if (ch == separator)
            {
                row.Add(cell.ToString());
                cell.Length = 0;
            }
            else if (ch == '\r' || ch == '\n')
            {
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                row.Add(cell.ToString());
                cell.Length = 0;
                rows.Add(row);
                row = new List<string>();
            }
            else
            {
                cell.Append(ch);
            }
        }

        if (cell.Length > 0 || row.Count > 0)
        {
            row.Add(cell.ToString());
            rows.Add(row);
        }
        return rows;
    }
}
