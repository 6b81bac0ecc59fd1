// Stand-in for the I2 Localization kit: one language source read from the CSV language file
// I2Languages.csv (columns Key, then one a language) found beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string FileName = "I2Languages.csv";
        private static List<LanguageSource> sources;

        public static List<LanguageSource> Sources
        {
            get
            {
                // On first use the sources are read from the CSV file, and a missing file throws
                // FileNotFoundException; the kit itself loads its sources from language source
                // assets, not from a file beside the program.
                if (sources == null)
                {
                    LanguageSource source = new LanguageSource();
                    source.Load(ReadFile());
                    sources = new List<LanguageSource> { source };
                }
                return sources;
            }
        }

        /// <summary>
        /// Reloads the file into the same source objects, so a reference kept from before sees the
        /// reset. Nothing is read if no one has asked for the sources yet.
        /// </summary>
        internal static void Reload()
        {
            if (sources != null)
            {
                sources[0].Load(ReadFile());
            }
        }

        private static List<List<string>> ReadFile()
        {
            string path = Path.Combine(AppContext.BaseDirectory, FileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The language file " + FileName + " was not found beside the program", path);
            }
            return Csv.Parse(File.ReadAllText(path));
        }
    }

    public class LanguageSource
    {
        private readonly List<string> languages = new List<string>();
        // Each term's translations, in the order of the languages.
        private readonly Dictionary<string, List<string>> terms = new Dictionary<string, List<string>>();

        internal void Load(List<List<string>> rows)
        {
            languages.Clear();
            terms.Clear();
            if (rows.Count == 0)
            {
                return;
            }
            for (int i = 1; i < rows[0].Count; i++)
            {
                languages.Add(rows[0][i]);
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                List<string> texts = new List<string>();
                for (int i = 1; i <= languages.Count; i++)
                {
                    texts.Add(i < row.Count ? row[i] : "");
                }
                terms[row[0]] = texts;
            }
        }

        /// <summary>The term's text in the current language (the first one left); null for an unknown term.</summary>
        public string GetTermTranslation(string term)
        {
            List<string> texts;
            if (term == null || languages.Count == 0 || !terms.TryGetValue(term, out texts))
            {
                return null;
            }
            return texts[0];
        }

        public void RemoveLanguage(string languageName)
        {
            int index = languages.IndexOf(languageName);
            if (index < 0)
            {
                return;
            }
            languages.RemoveAt(index);
            foreach (List<string> texts in terms.Values)
            {
                texts.RemoveAt(index);
            }
        }

        public List<string> GetLanguages()
        {
            return new List<string>(languages);
        }
    }

    internal static class Csv
    {
        /// <summary>Rows of fields; a quoted field may hold commas, line breaks and "" for a quote. Blank lines are skipped.</summary>
        internal static List<List<string>> Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            bool fieldStarted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                    fieldStarted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    fieldStarted = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    EndRow(rows, ref row, field, ref fieldStarted);
                }
                else
                {
                    field.Append(c);
                    fieldStarted = true;
                }
            }
            EndRow(rows, ref row, field, ref fieldStarted);
            return rows;
        }

        private static void EndRow(List<List<string>> rows, ref List<string> row, StringBuilder field, ref bool fieldStarted)
        {
            if (fieldStarted || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            row = new List<string>();
            field.Clear();
            fieldStarted = false;
        }
    }
}
