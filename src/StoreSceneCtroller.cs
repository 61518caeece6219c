using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store screen: shows the coins; the store buttons fill in their own prices.
/// </summary>
public class StoreSceneCtroller : MonoBehaviour
{
    public static StoreSceneCtroller instance;
    public Text coinText;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GlobalGameHelper.SetCamera();
        GlobalHelper.AdHideBannerTry();
        AddCoin(0);
    }

    public void AddCoin(int mAddCoinTotal)
    {
        GlobalHelper.AddCoins(mAddCoinTotal);
        coinText.text = string.Format("{0:D4}", GlobalHelper.GetCoins());
    }

    /// <summary>
    /// Marks a button as done: greyed, and its price (or its label) reads "Done".
    /// </summary>
    public static void StoreBuyedImage(GameObject mBtn)
    {
        if (mBtn == null) return;
        var mImage = mBtn.GetComponent<Image>();
        if (mImage != null) mImage.color = new Color(0.6f, 0.6f, 0.6f, mImage.color.a);
        var mText = mBtn.transform.Find("Price");
        if (mText == null) mText = mBtn.transform.Find("Text");
        if (mText != null) mText.GetComponent<Text>().text = "Done";
    }
}
