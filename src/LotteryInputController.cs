/*
 * Runs the lottery screen by reacting to LotteryScrollBar state events: it shows the spin cost,
 * starts a purchase when a spin begins, shows the won item in the collection popup when it stops,
 * and shows error feedback for a slow swipe or too little money. _scrollEvent keeps the last
 * state. Update refreshes the free-spin countdown and re-applies IDLE when a free spin becomes
 * available. Each popup handler unsubscribes itself and then returns the scroll bar to idle with
 * SetIdleState.
 */
using static DataManager;
using UnityEngine;
using UnityEngine.UI;

public class LotteryInputController : BaseInputController
{
    public GameObject Canvas;
    public GameObject LotteryScrollBarObject;
    public GameObject InputMask;
    public GameObject backButton;
    public GameObject SpinInfoControl;
    public GameObject SwipeErrorInfoControl;
    /// <summary>
    /// Every entry is hidden at the start of each state event, so only the controls that state
    /// activates stay visible.
    /// </summary>
    public GameObject[] InfoControls;

    /// <summary>
    /// Last state received; Update and MaskButton both branch on it.
    /// </summary>
    private LotteryScrollBar.LotteryState _scrollEvent;

    protected override void Start()
    {
        base.Start();
        Singleton.SoundManagerValvatix.PlayMenuMusic();

        LotteryScrollBarObject.GetComponent<LotteryScrollBar>().OnLotteryStateEvent += new LotteryScrollBar.LotteryStateEvent(OnLotteryScrollEvent);
    }

    protected override void OnDestroy()
    {
        // Handlers are only removed while the Singleton is valid, and base.OnDestroy runs after
        // that.
        if (Singleton.IsValid)
        {
            // The popup handlers may never have been added; removing a delegate that is not
            // subscribed leaves a C# event unchanged.
            Singleton.GuiManager.CollectionViewPopup.OnPopupClosed -= new BasePopup.PopupClosed(CollectionViewPopupClosed);
            Singleton.GuiManager.NotEnoughLikesPopup.OnPopupClosed -= new BasePopup.PopupClosed(OnNotEnoughLikesPopupClosed);
            LotteryScrollBarObject.GetComponent<LotteryScrollBar>().OnLotteryStateEvent -= new LotteryScrollBar.LotteryStateEvent(OnLotteryScrollEvent);
        }

        base.OnDestroy();
    }

    private void OnLotteryScrollEvent(LotteryScrollBar.LotteryState scrollEvent)
    {
        _scrollEvent = scrollEvent;

        foreach (GameObject infoControl in InfoControls)
        {
            infoControl.SetActive(false);
        }

        switch (_scrollEvent)
        {
            case LotteryScrollBar.LotteryState.IDLE:
                InputMask.SetActive(false);
                SpinInfoControl.SetActive(true);

                // CHECK BUTTONS INTERACTABLE
                if (Singleton.DataManager.ProfileManager.Viewer.CanMakeFreeLotterySpin())
                {
                    SpinInfoControl.GetChildByName("CostForSpinContainer").SetActive(false);
                    SpinInfoControl.GetChildByName("CostForFreeSpinContainer").SetActive(true);
                    SpinInfoControl.GetChildByName("FreeSpinInfo").SetActive(false);
                }
                else
                {
                    SpinInfoControl.GetChildByName("CostForSpinContainer").SetActive(true);
                    SpinInfoControl.GetChildByName("CostForFreeSpinContainer").SetActive(false);
                    SpinInfoControl.GetChildByName("FreeSpinInfo").SetActive(true);
                    SpinInfoControl.GetChildByName("CostValueText").GetComponent<Text>().text = Singleton.DataManager.ConfigManager.Viewer.GetLotterySoftPrice().ToString();
                }
                break;
            case LotteryScrollBar.LotteryState.LOTTERY_START_DRAG:
                // Dragging only clears the info controls and records the state.
                break;
            case LotteryScrollBar.LotteryState.START_LOTTERY:
                // The purchase attempt starts when the spin does. The input mask stays on and Back
                // stays disabled until STOP_LOTTERY re-enables it.
                Singleton.ShopManager.TryToBuyRandomCollectibleItem();

                InputMask.SetActive(true);
                backButton.GetComponent<Button>().interactable = false;

                Singleton.TutorialManager.HideTutorialHelpText();
                break;
            case LotteryScrollBar.LotteryState.STOP_LOTTERY:
                // The handler is added before the popup opens and removes itself on close, so each
                // stop adds one subscription.
                Singleton.GuiManager.CollectionViewPopup.OnPopupClosed += CollectionViewPopupClosed;
                // The popup is given the id of the item ShopManager reports as the lottery win.
                Singleton.GuiManager.CollectionViewPopup.GetComponent<CollectionViewPopup>().SetItemToClaim( Singleton.ShopManager.GetLotteryWinItem().itemId );
                Singleton.GuiManager.CollectionViewPopup.ShowPopup(0.2f);

                backButton.GetComponent<Button>().interactable = true;

                Singleton.TutorialManager.EndTutorial();
                break;
            case LotteryScrollBar.LotteryState.SCORLL_ERROR_TO_SLOW:
                Singleton.BIManager.LogEvent<BIManager.MENU_LOTTERY>(BIManager.MENU_LOTTERY.LOTTERY_SPIN_LOW);
                // Turning the mask off restores input, and the swipe error replaces the spin info.
                InputMask.SetActive(false);
                SwipeErrorInfoControl.SetActive(true);
                break;
            case LotteryScrollBar.LotteryState.SCORLL_ERROR_NOT_ENOUGH_MONEY:
                Singleton.BIManager.LogEvent<BIManager.MENU_LOTTERY>(BIManager.MENU_LOTTERY.LOTTERY_SPIN_FAIL);
                InputMask.SetActive(false);
                // The popup is shown and then the close handler is added; closing it returns the
                // scroll bar to idle.
                Singleton.GuiManager.NotEnoughLikesPopup.ShowPopup(0.2f);
                Singleton.GuiManager.NotEnoughLikesPopup.OnPopupClosed += OnNotEnoughLikesPopupClosed;
                break;
        }
    }

    private void CollectionViewPopupClosed()
    {
        Singleton.GuiManager.CollectionViewPopup.OnPopupClosed -= CollectionViewPopupClosed;
        LotteryScrollBarObject.GetComponent<LotteryScrollBar>().SetIdleState();
    }

    private void OnNotEnoughLikesPopupClosed()
    {
        Singleton.GuiManager.NotEnoughLikesPopup.OnPopupClosed -= OnNotEnoughLikesPopupClosed;

        LotteryScrollBarObject.GetComponent<LotteryScrollBar>().SetIdleState();
    }

    protected override void Update()
    {
        base.Update();

        // The countdown text is rewritten every frame while the spin info is visible, even when
        // its FreeSpinInfo parent is hidden.
        if (SpinInfoControl.activeSelf == true)
        {
            SpinInfoControl.GetChildByName("FreeSpinInfo").GetChildByName("Time").GetComponent<Text>().text = Usefull.FormatTimeSpan(Singleton.DataManager.ProfileManager.Viewer.GetTimeToFreeSpin());
        }
        if (Singleton.DataManager.ProfileManager.Viewer.CanMakeFreeLotterySpin())
        {
            // Once a free spin becomes possible while no spin runs, IDLE is re-applied so the
            // free-cost panel replaces the paid one. This repeats every frame while the spin is
            // free, except over a too-slow swipe made with the free panel up, whose error stays.
            if (_scrollEvent == LotteryScrollBar.LotteryState.IDLE || _scrollEvent == LotteryScrollBar.LotteryState.SCORLL_ERROR_NOT_ENOUGH_MONEY || (_scrollEvent == LotteryScrollBar.LotteryState.SCORLL_ERROR_TO_SLOW && !SpinInfoControl.GetChildByName("CostForFreeSpinContainer").activeSelf))
            {
                OnLotteryScrollEvent(LotteryScrollBar.LotteryState.IDLE);
            }
        }
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);

        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
        {
            return;
        }

        switch (buttonGO.name)
        {
            case "MaskButton":
                // A mask tap claims the prize only once the spin has stopped, passing null to
                // ClaimLotteryItem.
                if (_scrollEvent == LotteryScrollBar.LotteryState.STOP_LOTTERY)
                {
                    Singleton.ShopManager.ClaimLotteryItem(null);
                }
                break;
            case "ReturnButton":
                // Unlike other screens, these cases run for every action type except POINTER_DOWN.
                Singleton.BIManager.LogEvent<BIManager.MENU_LOTTERY>(BIManager.MENU_LOTTERY.LOTTERY_BACK);
                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
                break;
            default:
                DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
                break;
        }
    }
}
