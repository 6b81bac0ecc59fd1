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
    public class ParseObject
    {
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        internal ParseObject()
        {
        }

        public string ClassName { get; private set; }

        /// <summary>The field's value as text (strings unquoted); null when the row has no such field.</summary>
        public object this[string key]
        {
            get
            {
                string value;
                return fields.TryGetValue(key, out value) ? value : null;
            }
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className, new List<KeyValuePair<string, string>>());
        }

        internal void Fill(string className, JsonElement row)
        {
            ClassName = className;
            foreach (JsonProperty property in row.EnumerateObject())
            {
                fields[property.Name] = ParseQuery<ParseObject>.Text(property.Value);
            }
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
                        T result = (T)Activator.CreateInstance(typeof(T), true);
                        result.Fill(className, row);
                        found.Add(result);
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
                if (!row.TryGetProperty(condition.Key, out value) || Text(value) != condition.Value)
                {
                    return false;
                }
            }
            return true;
        }

        internal static string Text(JsonElement value)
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
