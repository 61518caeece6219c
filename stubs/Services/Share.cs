// Stand-in for the phone's native share sheet: prints what would be shared.
using System;

namespace PlatformServices
{
    public static class Share
    {
        public static void ShareImage(string imagePath, string text) => Console.WriteLine("[share] " + text + " (image " + imagePath + ")");
        public static void ShareText(string text) => Console.WriteLine("[share] " + text);
    }
}
