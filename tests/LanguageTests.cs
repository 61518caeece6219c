using UnityEngine;
using Xunit;

/// <summary>
/// Language: the language buttons on MainScene's menu.
/// </summary>
public class LanguageTests : GameTest
{
    const string SpanishHelp = "HelpText: Desliza arriba, abajo, a la izquierda o a la derecha";

    // A restart on a data folder: fresh engine, MainScene, Play; what the help reads.
    string HelpAfterRestart(string mData)
    {
        PlayerShell.Setup(mData, cloudPath, "127.0.0.1:1");
        Do("scene MainScene");
        Do("tap Play", 3);
        return Do("show");
    }

    [Fact]
    public void LanguageButtonSwitchesRedrawsAndSurvivesARestart()
    {
        Do("scene MainScene");
        Assert.Contains("[Lang1 \"es\"]", Do("show"));
        // The switch redraws the page in view: the coin bar hidden here comes back with the menu.
        MainController.instance.GamePrepareHide(0);
        Do("tap Lang1");
        string mShow = Do("show");
        Assert.Contains("MenuTitle: Menu", mShow);
        Assert.Contains("CoinText: 0000", mShow);
        // A fresh player starts on world 120 level 1, which shows the help.
        Do("tap Play", 3);
        Assert.Contains(SpanishHelp, Do("show"));

        // The choice is kept in the data folder: another device still reads English, this one Spanish.
        Assert.Contains("HelpText: Swipe up, down, left or right", HelpAfterRestart(System.IO.Path.Combine(root, "data2")));
        Assert.Contains(SpanishHelp, HelpAfterRestart(dataPath));
        Assert.Empty(Host.errors);
    }
}
