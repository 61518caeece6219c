using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// IntroScene (credits): the two link buttons (2, 3), the rate button (13) and the way back.
/// </summary>
public static class IntroSceneLayout
{
    static void Btn(string mName, string mLabel, int mBtnId, int mJump = 0)
    {
        Ui.Btn(mName, Ui.canvas, mBtnId, mJump).transform.Find("Text").GetComponent<Text>().text = mLabel;
    }

    public static void Build()
    {
        Ui.Common();
        new GameObject("IntroSceneCtroller").AddComponent<IntroSceneCtroller>();
        Ui.Label("Credits", Ui.canvas, "Credits");
        Btn("Website", "Website", 2);
        Btn("SoundCredits", "Music Credits", 3);
        Btn("Rate", "Rate", 13);
        Btn("Back", "Back", 0, 1);
    }
}
