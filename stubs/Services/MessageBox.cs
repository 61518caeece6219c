// Stand-in for the phone's native message box: prints the message.
using System;

namespace PlatformServices
{
    public static class MessageBox
    {
        public static void Show(string title, string text) => Console.WriteLine("[message] " + title + ": " + text);
    }
}
