// Stands in for the phone's cloud key-value save: one file per key inside a folder (a setting), so a second "device" sharing the folder can restore.
using System;
using System.IO;
using UnityEngine;

namespace PlatformServices
{
    public static class Cloud
    {
        static string mFolder;
        /// <summary>The cloud folder; defaults to "cloud" under the data folder.</summary>
        public static string folder
        {
            get => mFolder ?? Path.Combine(Application.persistentDataPath, "cloud");
            set => mFolder = value;
        }

        static string PathOf(string key) => Path.Combine(folder, Uri.EscapeDataString(key) + ".txt");

        public static string GetString(string key)
        {
            string p = PathOf(key);
            return File.Exists(p) ? File.ReadAllText(p) : null;
        }

        public static void SetString(string key, string value)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(PathOf(key), value ?? string.Empty);
        }
    }
}
