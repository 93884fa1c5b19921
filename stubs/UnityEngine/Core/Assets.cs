// Stand-in for the Unity engine: PlayerPrefs (file-backed), JsonUtility, Resources, WWW, Texture2D, Sprite.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // Stored as lines "i|s <TAB> key <TAB> value" with \\, \t and \n escaped, in $UNITY_PREFS_DIR/playerprefs.txt.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string file;

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                string dir = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
                file = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(dir) ? "prefs" : dir, "playerprefs.txt"));
                if (!File.Exists(file)) return data;
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Unescape(p[1]), v = Unescape(p[2]);
                    data[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                }
                return data;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
            }
            return sb.ToString();
        }
        static T Get<T>(string key, T def) => Data.TryGetValue(key, out object v) && v is T t ? t : def;

        /// <summary>
        /// Each set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            var lines = Data.Select(kv =>
                (kv.Value is int ? "i" : "s") + "\t" + Escape(kv.Key) + "\t" +
                Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
        }
        internal static void Unload() { data = null; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json reads public fields and public settable properties here, whereas
        /// Unity's JsonUtility reads public and [SerializeField] fields, never properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        /// <summary>
        /// Only objects put into this registry can be loaded, whereas Unity loads assets from the
        /// Resources folders built into the player.
        /// </summary>
        public static Object Load(string path) => registry.TryGetValue(path, out Object o) && o != null ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        /// <summary>Every loaded object of the type, active or not, assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.gameObjects.Where(g => !g.destroyed).SelectMany(g => new Object[] { g }.Concat(g.components))
                .OfType<T>().Where(o => !o.destroyed).ToArray();
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        // At Unity's default 100 pixels a unit; pivot is normalised (0..1 over the rect).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite
        {
            bounds = new Bounds(new Vector3((0.5f - pivot.x) * rect.width / 100f, (0.5f - pivot.y) * rect.height / 100f, 0f),
                new Vector3(rect.width / 100f, rect.height / 100f, 0f))
        };
    }

    // Reads file:// URLs and plain paths; anything else fails with "couldn't read". Done one frame after creation.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int frame = Time.frameCount;
        readonly byte[] data;
        public string error { get; }
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url.Contains("://") || url.StartsWith("jar:") ? null : url;
            try { data = path != null ? File.ReadAllBytes(path) : null; } catch (Exception) { }
            if (data == null) error = "couldn't read " + url;
        }
        public bool isDone => Time.frameCount > frame;
        public override bool keepWaiting => !isDone;
        // A PNG's size from its header; Unity's 8x8 error texture for anything else.
        public Texture2D texture => data != null && data.Length >= 24 && Encoding.ASCII.GetString(data, 1, 3) == "PNG"
            ? new Texture2D(BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20))) : new Texture2D(8, 8);
        public void Dispose() { }
    }
}
