// Stand-in for the Parse backend SDK: queries read rows from local JSON files, one file a class
// (<className>.json, a JSON array of objects) in the folder that PARSE_DATA_DIR names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>A matching row; the game only counts them.</summary>
    public class ParseObject
    {
        internal ParseObject()
        {
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className, new List<KeyValuePair<string, string>>());
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        private const string DataDirVariable = "PARSE_DATA_DIR";
        private readonly string className;
        private readonly List<KeyValuePair<string, string>> conditions;

        internal ParseQuery(string className, List<KeyValuePair<string, string>> conditions)
        {
            this.className = className;
            this.conditions = conditions;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            List<KeyValuePair<string, string>> more = new List<KeyValuePair<string, string>>(conditions);
            more.Add(new KeyValuePair<string, string>(key, Wanted(value)));
            return new ParseQuery<T>(className, more);
        }

        /// <summary>Always completes after the call has returned, as a query over the network would.</summary>
        public Task<IEnumerable<T>> FindAsync()
        {
            string folder = Environment.GetEnvironmentVariable(DataDirVariable);
            return Task.Run<IEnumerable<T>>(async () =>
            {
                await Task.Delay(20);
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    throw new InvalidOperationException("Parse server unreachable: " + DataDirVariable + " names no folder");
                }
                return Find(Path.Combine(folder, className + ".json"));
            });
        }

        private List<T> Find(string file)
        {
            List<T> found = new List<T>();
            if (!File.Exists(file))
            {
                return found;
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (JsonElement row in document.RootElement.EnumerateArray())
                {
                    if (row.ValueKind == JsonValueKind.Object && Matches(row))
                    {
                        // Each match becomes an empty object with none of the row's fields, unlike
                        // the SDK, whose results carry the stored data.
                        found.Add((T)Activator.CreateInstance(typeof(T), true));
                    }
                }
            }
            return found;
        }

        private bool Matches(JsonElement row)
        {
            foreach (KeyValuePair<string, string> condition in conditions)
            {
                JsonElement value;
                // Values are compared as text, so the number 1 and the string "1" both match,
                // which the SDK's typed equality does not allow.
                if (!row.TryGetProperty(condition.Key, out value) || Text(value) != condition.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private static string Text(JsonElement value)
        {
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        private static string Wanted(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
