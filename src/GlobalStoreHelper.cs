/*
 * Runs the in-app store through Unity IAP. Start registers one product per index with a separate
 * id for each store. The callbacks keep the controller and fill in the prices on registered
 * buttons. ProcessPurchase grants no ads, coins or hints according to the product id, then stops
 * the button's pulse. The state lives in statics, so buyBtns, initStatus and the controller are
 * shared across scenes and instances.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;

/// <summary>
/// Store listener. Starts the store once, grants what a paid purchase sells and stops the pulse
/// of the button that asked. Only the first copy survives and persists, like GlobalGameHelper.
/// </summary>
public class GlobalStoreHelper : MonoBehaviour, IStoreListener
{
    public static GlobalStoreHelper instance;
    public static int initStatus = 0;
    public static IStoreController mController;
    public static IAppleExtensions mAppleExtensions;
    public static Dictionary<string, GameObject> buyBtns = new Dictionary<string, GameObject>();
    public static int hintsBuyedTotal = 5;

    void Awake()
    {
        // A later copy destroys itself at once, so its Start never runs.
        if (instance)
            DestroyImmediate(gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        // Initialization is requested only while initStatus is not 1. A failure sets it back to 0,
        // so the next Start requests it again.
        if (initStatus == 1) return;
        var mBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < GlobalGameHelper.storeProductTotal; i++)
        {
            string mId = i.ToString();
            // Product 0 (no ads) is bought once; coins and hints can be bought again.
            mBuilder.AddProduct(mId, i == 0 ? ProductType.NonConsumable : ProductType.Consumable, new IDs{
                {GlobalGameHelper.storeProductApplePrefix + mId, AppleAppStore.Name},
                {GlobalGameHelper.storeProductGooglePrefix + mId, GooglePlay.Name},
            });
        }
        UnityPurchasing.Initialize(this, mBuilder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mController = controller;
        mAppleExtensions = extensions.GetExtension<IAppleExtensions>();
        initStatus = 1;
        // Buttons shown before the store answered get their prices now.
        foreach (var mPair in buyBtns)
        {
            var mProduct = controller.products.WithID(mPair.Key);
            // && binds tighter than ||. A button is therefore skipped when it is gone, when its
            // product is unknown, or when it is the no-ads product "0" and ads are already
            // disabled.
            if (mPair.Value == null || mProduct == null || mPair.Key == "0" && GlobalHelper.AdIsDisable() > 0) continue;
            var mPrice = mPair.Value.transform.Find("Price");
            if (mPrice != null) mPrice.GetComponent<Text>().text = mProduct.metadata.localizedPriceString;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initStatus = 0;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string mId = e.purchasedProduct.definition.id;
        if (mId == "0")
        {
            PlayerPrefs.SetInt("AdIsDisable", 1);
            PlayerPrefs.Save();
            GlobalHelper.AdHideBanner();
        }
        else if (mId == "1" || mId == "2")
        {
            // Product "1" grants storeCoinsBuyedTotal[0] and "2" grants storeCoinsBuyedTotal[1].
            // The open controllers are then called with 0 rather than with that amount.
            GlobalHelper.AddCoins(GlobalGameHelper.storeCoinsBuyedTotal[mId == "1" ? 0 : 1]);
            if (StoreSceneCtroller.instance != null) StoreSceneCtroller.instance.AddCoin(0);
            if (MainController.instance != null) MainController.instance.AddCoin(0);
        }
        else if (mId == "3")
        {
            // Adds hintsBuyedTotal to the stored count, so with 2 hints stored and the default of
            // 5, HintTotal becomes 7.
            PlayerPrefs.SetInt("HintTotal", PlayerPrefs.GetInt("HintTotal") + hintsBuyedTotal);
            PlayerPrefs.Save();
            if (PlayerController.instance != null) PlayerController.instance.AddHint(0);
        }
        StopBtnPulse(mId);
        // Only the no-ads button is disabled and marked as bought, since that product is the
        // non-consumable one.
        if (mId == "0" && buyBtns.ContainsKey(mId) && buyBtns[mId] != null)
        {
            buyBtns[mId].GetComponent<Button>().enabled = false;
            StoreSceneCtroller.StoreBuyedImage(buyBtns[mId]);
        }
        // Complete is returned for every id, including ids not handled above.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        StopBtnPulse(product.definition.id);
    }

    public void OnTransactionsRestored(bool ok)
    {
        // The restore button is StoreScene's btnId 1.
        foreach (var mBtn in FindObjectsOfType<BtnManager>())
        {
            // btnJumpPage 0 and the scene name narrow the match to StoreScene's restore button.
            if (mBtn.btnId == 1 && mBtn.btnJumpPage == 0 && mBtn.gameObject.scene.name == "StoreScene") StopPulse(mBtn.gameObject, mBtn.GetComponent<Image>());
        }
    }

    /// <summary>
    /// Stops the pulse of the product's store button, and of MainScene's hint bar (btnId 53) for hints.
    /// </summary>
    void StopBtnPulse(string mId)
    {
        if (buyBtns.ContainsKey(mId) && buyBtns[mId] != null) StopPulse(buyBtns[mId], buyBtns[mId].GetComponent<Image>());
        if (mId != "3" || PlayerController.instance == null) return;
        foreach (var mBtn in FindObjectsOfType<BtnManager>())
        {
            // Only MainScene's btnId 53 objects are matched. Their pulse is stopped, but the image
            // set back to full alpha is PlayerController's hintStoreBar.
            if (mBtn.btnId == 53 && mBtn.gameObject.scene.name == "MainScene") StopPulse(mBtn.gameObject, PlayerController.instance.hintStoreBar);
        }
    }

    static void StopPulse(GameObject mBtn, Image mImage)
    {
        mBtn.GetComponent<BtnManager>().KillBtnSequence();
        if (mImage == null) return;
        Color mColor = mImage.color;
        // Alpha returns to 1, so the image is left fully opaque whatever point the pulse stopped
        // at.
        mColor.a = 1;
        mImage.color = mColor;
    }
}
