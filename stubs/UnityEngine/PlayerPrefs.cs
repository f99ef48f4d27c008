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
        static Dictionary<string, int> values = new Dictionary<string, int>();

        static string FilePath
        {
            get { return Path.Combine(Application.DataFolder, "PlayerPrefs.txt"); }
        }

        // Reads the file once per data folder. Each line: key, tab, value.
        static Dictionary<string, int> Values()
        {
            string path = FilePath;
            if (path == loadedFrom)
                return values;
            values = new Dictionary<string, int>();
            loadedFrom = path;
            if (!File.Exists(path))
                return values;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int tab = line.LastIndexOf('\t');
                int value;
                if (tab > 0 && int.TryParse(line.Substring(tab + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    values[line.Substring(0, tab)] = value;
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
            {
                int value;
                return Values().TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (gate)
                Values()[key] = value;
        }

        // Writes the preferences to the file.
        public static void Save()
        {
            lock (gate)
            {
                StringBuilder text = new StringBuilder();
                // A key's tabs and line breaks are written as spaces, so such a key reads back
                // from the file under a different key, unlike Unity, which keeps keys as given.
                foreach (KeyValuePair<string, int> pair in Values())
                    text.Append(pair.Key.Replace("\t", " ").Replace("\n", " ")).Append('\t').Append(pair.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
                string path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text.ToString(), Encoding.UTF8);
            }
        }
    }
}
