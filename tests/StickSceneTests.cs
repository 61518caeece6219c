/*
 * Covers the character scenes: browsing, buying and picking in StickScene, and the three-pose
 * gallery in StickerScene. Open seeds the chosen and unlocked characters and the coins, starts
 * StickScene and steps a frame so the panels exist. Tests then drag the pager, tap the big button
 * and check its text and id, the stored prefs and the cloud backup file. Unlocked ids are kept as
 * a comma-wrapped list such as ",0,5,".
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StickSceneTests : GameTest
{
    void Open(int mStickId, string mUnlocked, int mCoins)
    {
        PlayerPrefs.SetInt("StickId", mStickId);
        PlayerPrefs.SetString("StickUnlocked", mUnlocked);
        GlobalHelper.AddCoins(mCoins);
        Start("StickScene");
        // One frame so the scene has drawn its panels before the first show or drag.
        Host.Step();
    }

    string Big => StickSceneController.instance.bigBtnText.text;

    [Fact]
    public void BrowseOpensOnStoredCharacterAndOffersPickOrBuy()
    {
        Open(5, ",0,5,", 0);
        string mShow = Do("show");
        Assert.Contains("Name: Hamsto05", mShow);
        Assert.Contains("[BigBtn \"Pick\"]", mShow);
        Assert.Equal(100, StickSceneController.instance.bigBtn.btnId);
        // A 600 drag turns one page forward, from the stored character to the next.
        mShow = Do("drag 600", 1) + Do("show");
        Assert.Contains("Name: Hamsto06", mShow);
        Assert.DoesNotContain("Hamsto05", mShow);
        Assert.Contains("[BigBtn \"100\"]", mShow);
        Assert.Equal(99, StickSceneController.instance.bigBtn.btnId);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void BuyPaysAddsAndBacksUpThenTooFewCoinsShowsMessage()
    {
        // 150 coins buy one character at 100, leaving 50, which is too few for the next one.
        Open(0, ",0,", 150);
        Do("drag 600", 1);
        Assert.Equal("100", Big);
        Do("tap BigBtn");
        Assert.Equal(50, GlobalHelper.GetCoins());
        Assert.Equal(",0,1,", PlayerPrefs.GetString("StickUnlocked"));
        // A purchase also writes the unlocked list to the cloud folder.
        Assert.Equal(",0,1,", File.ReadAllText(Path.Combine(cloudPath, "StickUnlocked.txt")));
        Assert.Equal("Pick", Big);
        Do("drag 600", 1);
        Assert.Equal("100", Big);
        string mShow = Do("tap BigBtn") + Do("show");
        Assert.Contains("MsgText: Not enough coins", mShow);
        Assert.Contains("[VideoBtn \"Watch a video for coins\"]", mShow);
        Assert.Equal(50, GlobalHelper.GetCoins());
        Assert.Equal(",0,1,", PlayerPrefs.GetString("StickUnlocked"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PickStoresStickIdAndTheNextGameTakesIt()
    {
        Open(0, ",0,1,", 0);
        Do("drag 600", 1);
        Do("tap Pick");
        Assert.Equal(1, PlayerPrefs.GetInt("StickId"));
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Do("tap Play");
        Assert.Equal(1, PlayerController.instance.stickNowId);
        Assert.Equal(1, PlayerController.instance.GameGetStickId());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void GalleryShowsThreeCharactersAPageInThreePoses()
    {
        Start("StickerScene");
        Host.Step();
        // The gallery panel maker reports 31 areas.
        Assert.Equal(31, Host.AllObjects().Select(o => o.GetComponent<AppleStickerController>()).First(c => c != null).stickPanelMaker.areaTotal);
        for (int mPage = 0; mPage < 3; mPage++)
        {
            if (mPage > 0) Do("drag 600", 1);
            // Each page shows three characters in three poses, so nine visible animators.
            var mShown = Host.AllObjects().Where(o => o.activeInHierarchy && o.GetComponent<Animator>() != null).ToList();
            Assert.Equal(9, mShown.Count);
            // Grouping by name gives one row per character; sorting by descending y puts the top
            // row first, so rows read in id order.
            var mRows = mShown.GroupBy(o => o.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text)
                .OrderByDescending(g => g.First().transform.position.y).ToList();
            Assert.Equal(Enumerable.Range(mPage * 3, 3).Select(i => "Hamsto" + i.ToString("D2")), mRows.Select(g => g.Key));
            foreach (var mRow in mRows)
                Assert.Equal(new[] { "Pose0", "Pose1", "Pose2" }, mRow.OrderBy(o => o.transform.position.x).Select(o => o.GetComponent<Animator>().runtimeAnimatorController.name));
        }
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PagerTurnsAfterAFifthOfAPageElseSettlesBack()
    {
        Open(0, ",0,", 0);
        // Pages are 1536 high, so a fifth is about 307: a 250 drag settles back to 0, and 400
        // turns to character 1 at 1536.
        Do("drag 250", 1);
        Assert.Equal(0, StickSceneController.instance.DrawPanelsGetStickId());
        Assert.Equal(0, StickSceneController.instance.stickPanelMaker.scrollPanel.transform.localPosition.y);
        Do("drag 400", 1);
        Assert.Equal(1, StickSceneController.instance.DrawPanelsGetStickId());
        Assert.Equal(1536, StickSceneController.instance.stickPanelMaker.scrollPanel.transform.localPosition.y);
        // Two long drags back leave the panel at 0, so it does not move past the first page.
        Do("drag -1000", 1);
        Do("drag -1000", 1);
        Assert.Equal(0, StickSceneController.instance.stickPanelMaker.scrollPanel.transform.localPosition.y);
        Assert.Empty(Host.errors);
    }
}
