// Stand-in for the Unity engine: player preferences, kept in a file in the data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static string loadedFrom;
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath
        {
            get { return Path.Combine(Application.DataFolder, "PlayerPrefs.txt"); }
        }

        // Reads the file once per data folder. Each line: type letter, key, value (tab-separated).
        static Dictionary<string, object> Values()
        {
            string path = FilePath;
            if (path == loadedFrom)
                return values;
            values = new Dictionary<string, object>();
            loadedFrom = path;
            if (!File.Exists(path))
                return values;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = Unescape(parts[1]);
                string text = Unescape(parts[2]);
                if (parts[0] == "i")
                    values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (parts[0] == "f")
                    values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                else
                    values[key] = text;
            }
            return values;
        }

        static void Write()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    b.Append(c);
                }
            }
            return b.ToString();
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values()[key] = value;
                Write();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                object value;
                if (Values().TryGetValue(key, out value) && value is T)
                    return (T)value;
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            return Get(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return Get(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            lock (gate)
                return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Values().Remove(key))
                    Write();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Values().Clear();
                Write();
            }
        }

        // Every change is already written to the file.
        public static void Save()
        {
        }
    }
}
