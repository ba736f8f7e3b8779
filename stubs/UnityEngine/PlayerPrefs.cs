// Stand-in for UnityEngine.PlayerPrefs: kept in DATA_PATH/PlayerPrefs.txt, one "key<TAB>i|f|s<TAB>value" line each.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _Values;
        private static string _Path;

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = Path.Combine(Engine.dataPath, "PlayerPrefs.txt");
                // A change of Engine.dataPath rereads the prefs from the file at the new path, and
                // values set but not yet saved are dropped.
                if (_Values == null || _Path != path)
                {
                    _Path = path;
                    _Values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            var parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            var value = parts[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
                            switch (parts[1])
                            {
                                case "i": _Values[parts[0]] = int.Parse(value, CultureInfo.InvariantCulture); break;
                                case "f": _Values[parts[0]] = float.Parse(value, CultureInfo.InvariantCulture); break;
                                default: _Values[parts[0]] = value; break;
                            }
                        }
                    }
                }
                return _Values;
            }
        }

        public static int GetInt(string key) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : 0; }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            var values = Values;
            var sb = new StringBuilder();
            foreach (var pair in values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t");
                sb.Append(pair.Key).Append('\t').Append(type).Append('\t').Append(value).Append('\n');
            }
            File.WriteAllText(_Path, sb.ToString(), new UTF8Encoding(false));
        }
    }
}
