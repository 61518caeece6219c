// Stand-in for the phone's screen capture: writes a blank 1x1 PNG under Application.persistentDataPath.
using System;
using System.IO;
using UnityEngine;

namespace PlatformServices
{
    public static class ScreenShot
    {
        static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        public static string Capture(string fileName)
        {
            var path = Path.Combine(Application.persistentDataPath, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, blankPng);
            return path;
        }
    }
}
