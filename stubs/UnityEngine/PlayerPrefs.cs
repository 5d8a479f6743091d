// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in ~/.unitystub/PlayerPrefs.txt, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> d;
        static string file => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unitystub", "PlayerPrefs.txt");

        static Dictionary<string, object> prefs
        {
            get
            {
                if (d != null) return d;
                d = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var p in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        d[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                            : p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)Uri.UnescapeDataString(p[2]);
                return d;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, prefs.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int i ? "i\t" + i.ToString(CultureInfo.InvariantCulture)
                : kv.Value is float f ? "f\t" + f.ToString("R", CultureInfo.InvariantCulture) : "s\t" + Uri.EscapeDataString((string)kv.Value))));
        }

        static void set(string key, object value) { prefs[key] = value; Save(); }
        static T get<T>(string key, T defaultValue) => prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => set(key, value);
        public static void SetFloat(string key, float value) => set(key, value);
        public static void SetString(string key, string value) => set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => get(key, defaultValue);
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) { prefs.Remove(key); Save(); }

        internal static void reload() => d = null;
    }
}
