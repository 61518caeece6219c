// Stand-in for the phone's ad service (rewarded video and banner): the video is always ready and always completes.
using System;

namespace PlatformServices
{
    public static class Ads
    {
        public static bool bannerShown;
        public static bool VideoReady() => true;
        public static void ShowVideo(Action<bool> onDone) { Console.WriteLine("[video] played to the end"); onDone?.Invoke(true); }
        public static void ShowBanner() => bannerShown = true;
        public static void HideBanner() => bannerShown = false;
    }
}
