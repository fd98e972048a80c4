/*
 * Drives the shop screen: it listens to the purchase scroll view and the in-app purchase manager,
 * switches between the buy and ad buttons for the selected item, and starts a purchase or a
 * rewarded video. Start subscribes to the events and OnDestroy removes them. Scene loading fills
 * the scroll view once, and the id "SPECIAL_INTERNAL_AD" marks the item that is paid for by
 * watching an ad instead of buying. Rewards from either path are added as likes currency.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ShopInputController : BaseInputController
{
    public PurchaseSelector PurchaseSelector;
    public HorizontalScrollSnap PurchaseScrollView;

    public GameObject BuyButton;
    public GameObject InactiveBuyButton;

    public GameObject AdButton;
    public GameObject InactiveAdButton;

    protected override void Start()
    {
        base.Start();
        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
        PurchaseScrollView.OnScrollStartDrag += OnScrollStartDrag;
        PurchaseScrollView.OnItemSelectedByUser += OnItemSelectedByUser;
        PurchaseScrollView.OnSelectedItemClicked += OnSelectedItemClicked;

        Singleton.InAppManager.PurchaseFinishedEvent += OnPurchaseCompleted;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        PurchaseScrollView.OnItemSelectedByUser -= OnItemSelectedByUser;
        PurchaseScrollView.OnScrollStartDrag -= OnScrollStartDrag;
        PurchaseScrollView.OnSelectedItemClicked -= OnSelectedItemClicked;

        Singleton.InAppManager.PurchaseFinishedEvent -= OnPurchaseCompleted;
    }

    /// <summary>
    /// Runs once: it unsubscribes itself first, then fills the list, fits the padding to the screen
    /// and snaps to the active purchase.
    /// </summary>
    private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
        int activePurchase = PurchaseSelector.PopulateScrollViewWithItemsAndReturnActivePurchaseIndex();
        PurchaseScrollView.CalibratePaddingForCurrentResolution();
        PurchaseScrollView.GoToItemUnderIndex(activePurchase);
    }

    /// <summary>
    /// While dragging, only the inactive buy button is shown, so nothing can be bought mid-scroll.
    /// </summary>
    private void OnScrollStartDrag()
    {
        BuyButton.SetActive(false);
        InactiveBuyButton.SetActive(true);
        AdButton.SetActive(false);
        InactiveAdButton.SetActive(false);
    }

    /// <summary>
    /// Every button is hidden first, then exactly one is shown: the buy button for a normal item,
    /// or the ad or inactive ad button depending on whether a rewarded video is available.
    /// </summary>
    private void OnItemSelectedByUser(int itemIndex)
    {
        InactiveBuyButton.SetActive(false);
        BuyButton.SetActive(false);
        AdButton.SetActive(false);
        InactiveAdButton.SetActive(false);

        string selectedId = PurchaseSelector.GetCurrentlySelectedItemFromScrollView();
        if (selectedId == "SPECIAL_INTERNAL_AD")
        {
            if (Singleton.AdsManager.HasRewardedVideo)
            {
                AdButton.SetActive(true);
            }
            else
            {
                InactiveAdButton.SetActive(true);
            }
        }
        else
        {
            BuyButton.SetActive(true);
        }
    }

	private void OnSelectedItemClicked()
    {
        string selectedId = PurchaseSelector.GetCurrentlySelectedItemFromScrollView();
        if (selectedId == "SPECIAL_INTERNAL_AD")
        {
            if (Singleton.AdsManager.HasRewardedVideo)
            {
                Singleton.AdsManager.ShowRewardedAd(OnVideoAdClosed);
            }
            else
            {
                Singleton.BIManager.LogEvent(BIManager.MENU_SHOP.SHOP_NO_AD);
                // Same no-ads popup path is reached from the InactiveAdButton through
                // OnButtonAction.
                Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().SetPopupContent("NO VIDEO ADS!", "TRY AGAIN LATER!", true);
                Singleton.GuiManager.InfoPopup.ShowPopup();
            }
        }
        else
        {
            // The popup stays up until OnPurchaseCompleted hides it or replaces it with an error.
            Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().SetPopupContent("PURCHASING", "PLEASE WAIT...", false);
            Singleton.GuiManager.InfoPopup.ShowPopup();

            Singleton.InAppManager.PurchaseProduct(selectedId);
        }
    }

    private IEnumerator DebugPurchaseTimeout(string shopId)
    {
        yield return new WaitForSeconds(5f);
        Singleton.InAppManager.PurchaseProduct(shopId);
    }

    /// <summary>
    /// Pointer-down events are ignored, so each press triggers one action. The dispatch goes by
    /// GameObject name, so renaming a button in the scene sends it to the error branch.
    /// </summary>
    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
            return;

        switch (buttonGO.name)
        {
            case "BuyButton":
            case "InactiveAdButton":
            case "AdButton":
                OnSelectedItemClicked();
                break;
            case "ReturnButton":
                Singleton.BIManager.LogEvent(BIManager.MENU_SHOP.SHOP_BACK);
                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
                break;
            default:
                DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
                break;
        }
    }
    /// <summary>
    /// The watch timestamp is recorded whatever the result. Likes are granted and the ad button is
    /// swapped to inactive only when the video finished.
    /// </summary>
    private void OnVideoAdClosed(UnityEngine.Advertisements.ShowResult result)
    {
        Singleton.DataManager.ProfileManager.Writer.SetAdvertWatchTimestamp();
        if (result == UnityEngine.Advertisements.ShowResult.Finished)
        {
            int likesCount = Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft();
            Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_LIKES, likesCount, AdButton);
            Singleton.BIManager.LogEvent(BIManager.MENU_SHOP.SHOP_AD_REWARD, "LikesObtained", likesCount.ToString());

            AdButton.SetActive(false);
            InactiveAdButton.SetActive(true);
        }
    }
    /// <summary>
    /// On success, data is parsed as the integer number of likes to add. On failure, it is shown as
    /// the popup's error text.
    /// </summary>
    private void OnPurchaseCompleted(bool valid, string data)
    {
        if (valid)
        {
            Debug.Log("Added " + data + " LIKES");
            Singleton.GuiManager.InfoPopup.HidePopup();

            Singleton.ShopManager.AddCurrencyWithEffect(ShopManager.CurrencyType.CURRENCY_LIKES, int.Parse(data), BuyButton);
        }
        else
        {
            Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().SetPopupContent("PURCHASE ERROR", data, true);
            Singleton.GuiManager.InfoPopup.ShowPopup();
        }
    }
}
