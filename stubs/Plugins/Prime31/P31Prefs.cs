// Stand-in for Prime31's iCloud key-value store (Prime31.P31Prefs). The "cloud" is the file cloud-prefs.txt in the
// folder named by env var UNITY_PREFS_DIR (default ./prefs), lines "key <TAB> value"; iCloud is always available.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Prime31
{
    public static class P31Prefs
    {
        static string File_
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
                return Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(dir) ? "prefs" : dir, "cloud-prefs.txt"));
            }
        }

        static Dictionary<string, string> Load()
        {
            var d = new Dictionary<string, string>();
            if (!File.Exists(File_)) return d;
            foreach (string line in File.ReadAllLines(File_))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) d[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
            return d;
        }

        static void Set(string key, string value)
        {
            var d = Load();
            d[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(File_));
            File.WriteAllLines(File_, d.Select(kv => kv.Key + "\t" + kv.Value));
        }

        public static bool synchronize() => true;
        public static int getInt(string key) => Load().TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static void setInt(string key, int val) => Set(key, val.ToString(CultureInfo.InvariantCulture));
    }
}
