/*
 * Manages the player's two currencies, mission and match rewards, the collectible lottery and item
 * crafting, with profile and config data read and written through the DataManager singleton.
 * Currency changes are written to the profile at once, while a separate display value is animated
 * toward the profile totals over one second and broadcast through OnCurrencyDisplayValueChange. A
 * lottery spin draws a weighted category and tier, stores the won item ID as the pending claim,
 * and ClaimLotteryItem later reads that ID back and either adds the item or turns a duplicate into
 * mats. Profile refresh events seed the display values, and Update advances the delay and
 * animation timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ShopManager : BaseSingletonObject
{
    /// <summary>
    /// Events start with empty lambdas so they can be invoked without a null check when nothing is
    /// subscribed.
    /// </summary>
    public event ItemCraftedDelegate OnItemCrafted = (craftedItemID, craftedItemCategoryID) => {};
    public delegate void ItemCraftedDelegate(string craftedItemID, string craftedItemCategoryID);

    public event CurrencyDisplayValueChange OnCurrencyDisplayValueChange = (iLikesValue, iMatsValue) => {};
    public delegate void CurrencyDisplayValueChange(int iLikesValue, int iMatsValue);

    public event CurrencyDisplayAnimationDone OnCurrencyDisplayAnimationDone = () => {};
    public delegate void CurrencyDisplayAnimationDone();

    /// <summary>
    /// Being a compile-time false, this keeps the lottery fallback errors from ever being logged.
    /// </summary>
    private const bool IS_DEBUG_ENABLED = false;

    public enum CurrencyType
    {
        CURRENCY_LIKES,
        CURRENCY_SUBS
    }

    /// <summary>
    /// The subscription made here is paired with the removal in DeinitInternal, so each init/deinit
    /// cycle leaves at most one handler attached.
    /// </summary>
    protected override void InitInternal()
    {
        base.InitInternal();
        Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;
    }

    protected override void DeinitInternal()
    {
        // The handler is only detached while the singleton is still valid, so teardown never
        // touches a DataManager that is already gone.
        if (Singleton.IsValid)
        {
            Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefresh;
        }

        base.DeinitInternal();
    }

    /// <summary>
    /// The delay and animation timers subtract Time.deltaTime, so this is expected to run once per
    /// frame.
    /// </summary>
    public void Update()
    {
        UpdateCurrencyState();
    }

    /// <summary>
    /// Each profile refresh only seeds the display values if they are still unset, and later
    /// refreshes change nothing.
    /// </summary>
    private void OnProfileDataRefresh(DataManager.ProfileDataManager.ProfileData profileData)
    {
        RefreshCurrencyState();
    }
}

// Currency utility methods
public partial class ShopManager : BaseSingletonObject
{
    /// <summary>
    /// The comparison is &gt;=, so a balance exactly equal to the price counts as enough, e.g. 50
    /// against a price of 50.
    /// </summary>
    public bool DoIHaveEnoughSoftCurrency(int price)
    {
        if (Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount() >= price)
            return true;

        return false;
    }

    public bool DoIHaveEnoughMats(int mats)
    {
        if (Singleton.DataManager.ProfileManager.Viewer.GetMatsCurrencyCount() >= mats)
            return true;

        return false;
    }

    /// <summary>
    /// In PLAYER_VS_PLAYER with scores 3 and 2 and a per-point bonus of 10, the result is 50, plus
    /// the video ad bonus when withVideoAd is set; AI_VS_AI always gives 0.
    /// </summary>
    public int GetObjectiveBonusCurrency(GameManager.BaseObjectiveDescription objectiveDesc, GameManager.GameMode gameMode, bool withVideoAd = false)
    {
        int bonusCurrency = 0;
        switch (gameMode)
        {
            case GameManager.GameMode.AI_VS_AI:
                return 0;
            case GameManager.GameMode.PLAYER_VS_AI:
                // Only Player1's score counts against the AI.
                bonusCurrency = objectiveDesc.Player1Score * Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft();
                if (withVideoAd)
                    bonusCurrency += Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft();
                break;
            case GameManager.GameMode.PLAYER_VS_PLAYER:
                bonusCurrency = (objectiveDesc.Player1Score + objectiveDesc.Player2Score) * Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft();
                if (withVideoAd)
                    bonusCurrency += Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft();
                break;
            case GameManager.GameMode.MISSION:
                {
                    // King of the hill is paid per point like PLAYER_VS_AI, whatever the mission
                    // status.
                    if (objectiveDesc.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
                    {
                        bonusCurrency = objectiveDesc.Player1Score * Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft();
                        if (withVideoAd)
                            bonusCurrency += Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft();
                    }
                    else
                    {
                        // A mission that is neither done nor failed leaves bonusCurrency at 0.
                        if (objectiveDesc.CheckObjectiveStatus() == GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_DONE)
                        {
                            if (objectiveDesc.IsDailyMission())
                            {
                                // Daily missions take their reward from the profile, other
                                // missions from the config, and both receive withVideoAd so the ad
                                // bonus is added by those lookups rather than here.
                                bonusCurrency = Singleton.DataManager.ProfileManager.Viewer.GetDailyMissionRewardBonusHard(objectiveDesc.MissionID, withVideoAd);
                            }
                            else
                            {

                                bonusCurrency = Singleton.DataManager.ConfigManager.Viewer.GetMissionRewardBonusSoft(objectiveDesc.MissionID, withVideoAd);
                            }
                        }
                        else if (objectiveDesc.CheckObjectiveStatus() == GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_FAILED)
                        {
                            // A failed mission pays both players' points and returns before any
                            // video ad bonus could be added.
                            bonusCurrency = (objectiveDesc.Player1Score + objectiveDesc.Player2Score) * Singleton.DataManager.ConfigManager.Viewer.GetObjectivePointsBonusSoft();
                            return bonusCurrency;
                        }
                    }

                    break;
                }
        }

        return bonusCurrency;
    }
}

// Animated display support methods
public partial class ShopManager : BaseSingletonObject
{
    /// <summary>
    /// Seconds left before a delayed AddCurrency starts its display animation; 0 means no delay is
    /// pending.
    /// </summary>
    private float _fDelayCounter = 0f;

    /// <summary>
    /// -1 marks the display values as not yet seeded from the profile; RefreshCurrencyState only
    /// loads them while either one is negative.
    /// </summary>
    private int _iLikesDiplayValue = -1;
    private int _iSubsDiplayValue = -1;

    /// <summary>
    /// Start points of the current animation, captured by PrepereDataToChangeCurrency.
    /// </summary>
    private int _iLikesValueBeforeChange = -1;
    private int _iSubsValueBeforeChange = -1;

    /// <summary>
    /// Counts down from CHANGE_CURRENCY_TIME to 0 while the display animates; 0 means idle.
    /// </summary>
    private float _fChangeCurrencyCounter = 0f;
    private const float CHANGE_CURRENCY_TIME = 1f;

    /// <summary>
    /// Returns the animated display value, not the profile balance, so it can lag behind during an
    /// animation and is -1 before the first profile refresh.
    /// </summary>
    public int GetCurrencyDisplayValue(CurrencyType currencyType)
    {
        switch (currencyType)
        {
            case CurrencyType.CURRENCY_LIKES:
                return _iLikesDiplayValue;
            case CurrencyType.CURRENCY_SUBS:
                return _iSubsDiplayValue;
        }

        return -1;
    }

    /// <summary>
    /// The profile is changed at once, and only the display animation waits; calling again before a
    /// pending delay runs replaces that delay.
    /// </summary>
    public void AddCurrency(CurrencyType currencyType, int iValue, float fDelay = 0f)
    {
		AddCurrencySilent(currencyType, iValue);	
		
        _fDelayCounter = fDelay;
        // With no delay the animation is started at once; otherwise UpdateCurrencyState starts it
        // when the delay runs out.
        if (_fDelayCounter == 0f)
            PrepereDataToChangeCurrency();

        // Any negative amount, such as a crafting cost or a lottery price, plays the purchase
        // sound.
        if (iValue < 0)
            Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.CASH_PURCHASE);
    }

    /// <summary>
    /// Changes only the profile balance and starts no display animation, so the shown value stays
    /// put until CollectBufferedCurrency or a later AddCurrency.
    /// </summary>
    public void AddCurrencySilent(CurrencyType currencyType, int iValue) 
    {
		switch (currencyType)
        {
            case CurrencyType.CURRENCY_LIKES:
                // ChangeMoney takes the likes change first and the subs change second, so the
                // other argument is 0.
                Singleton.DataManager.ProfileManager.Writer.ChangeMoney(iValue, 0);
                break;
            case CurrencyType.CURRENCY_SUBS:
                Singleton.DataManager.ProfileManager.Writer.ChangeMoney(0, iValue);
                break;
        }
    }

    /// <summary>
    /// A flying collect prefab is spawned under the trigger's root and animated from the trigger to
    /// the on-screen counter sprite, found by name; the balance is changed silently either way, so
    /// the counter only catches up after CollectBufferedCurrency.
    /// </summary>
    public void AddCurrencyWithEffect(CurrencyType currencyType, int iValue, GameObject triggerGO)
    {
        if (triggerGO != null)
        {
            GameObject currencyItem = null;
            GameObject counterSprite = null;
            switch (currencyType)
            {
                case CurrencyType.CURRENCY_LIKES:
                    currencyItem = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Controls/CollectLikesControl")) as GameObject;
                    counterSprite = GameObject.Find("PlayersLikesSprite");
                    break;
                case CurrencyType.CURRENCY_SUBS:
                    currencyItem = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Controls/CollectSubsControl")) as GameObject;
                    counterSprite = GameObject.Find("PlayersSubsSprite");
                    break;
            }

            currencyItem.transform.SetParent(triggerGO.transform.root);
            currencyItem.transform.position = triggerGO.transform.position;
            // The scale is reset after reparenting so the prefab is not scaled by its new parent.
            currencyItem.transform.localScale = Vector3.one;

            CollectCurrencyControl controller = currencyItem.GetComponent<CollectCurrencyControl>();

            controller.StartAnimation(triggerGO.transform.position, counterSprite.transform.position);
        }
        else
        {
            Debug.LogWarning("AddCurrencyWithEffect was called, but trigger game objest is null !!!");
        }
        Singleton.ShopManager.AddCurrencySilent(currencyType, iValue);
    }

    /// <summary>
    /// Starts the display animation for amounts added silently, for example after the collect
    /// effects of AddCurrencyWithEffect.
    /// </summary>
    public void CollectBufferedCurrency()
    {
        PrepereDataToChangeCurrency();
    }

    /// <summary>
    /// Only the start points are captured here; the end points are read live from the profile on
    /// every frame, so balance changes during the animation move its target.
    /// </summary>
    private void PrepereDataToChangeCurrency()
    {
        _fChangeCurrencyCounter = CHANGE_CURRENCY_TIME;
        _iLikesValueBeforeChange = _iLikesDiplayValue;
        _iSubsValueBeforeChange = _iSubsDiplayValue;
    }

    /// <summary>
    /// Fires the display event only on the first seeding; after that, display values change only
    /// through the animation.
    /// </summary>
    private void RefreshCurrencyState()
    {
        if (_iLikesDiplayValue < 0 || _iSubsDiplayValue < 0)
        {
            _iLikesDiplayValue = Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount();
            _iSubsDiplayValue = Singleton.DataManager.ProfileManager.Viewer.GetMatsCurrencyCount();

            OnCurrencyDisplayValueChange(_iLikesDiplayValue, _iSubsDiplayValue);
        }
    }

    private void UpdateCurrencyState()
    {
        // The delay runs first, so an animation it starts begins counting down in this same frame.
        if (_fDelayCounter > 0)
        {
            _fDelayCounter -= Time.deltaTime;
            if (_fDelayCounter <= 0)
            {
                PrepereDataToChangeCurrency();
                // Clamped to 0 so an overshoot below zero does not count as a pending delay.
                _fDelayCounter = 0;
            }
        }

        if (_fChangeCurrencyCounter > 0)
        {
            _fChangeCurrencyCounter -= Time.deltaTime;
            if (_fChangeCurrencyCounter <= 0)
            {
                _fChangeCurrencyCounter = 0;
            }

            // Since CHANGE_CURRENCY_TIME is 1, this is the elapsed fraction; with 0.75 s left, 100
            // animating toward 150 shows (int)Lerp(100, 150, 0.25) = 112.
            float fRatio = (1 - _fChangeCurrencyCounter) / CHANGE_CURRENCY_TIME;
            fRatio = Mathf.Clamp01(fRatio);

            _iLikesDiplayValue = (int)Mathf.Lerp(_iLikesValueBeforeChange, Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount(), fRatio);
            _iSubsDiplayValue = (int)Mathf.Lerp(_iSubsValueBeforeChange, Singleton.DataManager.ProfileManager.Viewer.GetMatsCurrencyCount(), fRatio);

            OnCurrencyDisplayValueChange(_iLikesDiplayValue, _iSubsDiplayValue);

            // On the last frame the ratio is 1, so the display equals the profile balance before
            // the done event fires; the counter then stays 0, so the event fires once per
            // animation.
            if (_fChangeCurrencyCounter == 0f)
            {
                OnCurrencyDisplayAnimationDone();
            }
        }
    }
}

// Lottery support methods
public partial class ShopManager : BaseSingletonObject
{
    /// <summary>
    /// Description of a collectible built from config data; when the ID lookup finds nothing, every
    /// field keeps its default, such as null strings and zero costs.
    /// </summary>
    public class CollectibleItemDescription
    {
        public string itemId;
        public string itemName;
        public int itemTier;
        public string itemCategory;
        public int matsToReclaim;
        public int matsToCraft;
        public int imageOffsetX;
        public int imageOffsetY;

        public CollectibleItemDescription() { }

        public CollectibleItemDescription(string ItemId)
        {
            string ItemCategory;
            DataManager.ConfigDataManager.CollectibleItem collectibleItemFromConfig = Singleton.DataManager.ConfigManager.Viewer.GetItemDescAndCollectionNameById(ItemId, out ItemCategory);

            if (collectibleItemFromConfig != null)
            {
                this.itemName = collectibleItemFromConfig.collectibleName;
                this.itemId = ItemId;
                this.itemTier = collectibleItemFromConfig.collectibleTier;
                this.itemCategory = ItemCategory;
                this.imageOffsetX = collectibleItemFromConfig.collectibleOffsetX;
                this.imageOffsetY = collectibleItemFromConfig.collectibleOffsetY;

                // Crafting and reclaim costs depend only on the tier, not on the item.
                Singleton.DataManager.ConfigManager.Viewer.GetItemCraftingStatsByTier(itemTier, out this.matsToCraft, out this.matsToReclaim);
            }
        }

        public void DebugLogCollectibleItem()
        {
            DebugUtils.Log("Item id: " + itemId + " | itemName: " + itemName + " | itemTier: " + itemTier + " | itemCategory: " + itemCategory);
        }
    }

    /// <summary>
    /// Tally of a simulated lottery run, grouped by tier and by category, then by item within the
    /// category.
    /// </summary>
    private class LotteryExperimentLog
    {
        public class TierDistribution
        {
            public int Tier;
            public int ItemsCount;

            /// <summary>
            /// An entry is only created for the first draw of its tier, so the count starts at 1.
            /// </summary>
            public TierDistribution(int newTier)
            {
                Tier = newTier;
                ItemsCount = 1;
            }
        }

        public class ItemDistribution
        {
            public CollectibleItemDescription itemData;
            public int ItemsCount;

            public ItemDistribution(CollectibleItemDescription newItem)
            {
                itemData = newItem;
                ItemsCount = 1;
            }
        }

        public class CategoryDistributon
        {
            public string CategoryName;
            public int CategoryCount;
            public List<ItemDistribution> ItemDistributionList;

            public CategoryDistributon(CollectibleItemDescription itemDrawn)
            {
                this.CategoryName = itemDrawn.itemCategory;
                this.CategoryCount = 1;
                ItemDistributionList = new List<ItemDistribution>();
                ItemDistributionList.Add(new ItemDistribution(itemDrawn));
            }
        }

        /// <summary>
        /// NumberOfItemRepetition counts draws of an item already drawn earlier in the same run,
        /// and MatsCurencyReclaimed adds that item's reclaim value for each such repeat.
        /// </summary>
        public int NumberOfTries;
        public int NumberOfItemRepetition;
        public int SoftCurrencySpent;
        public int MatsCurencyReclaimed;

        public List<CategoryDistributon> CategoryDistributionList;
        public List<TierDistribution> TierDistributionList;

        public LotteryExperimentLog(int numberOfTries)
        {
            NumberOfTries = numberOfTries;
            NumberOfItemRepetition = 0;
            // The spend assumes every try is a paid spin, e.g. 10 tries at a price of 50 give 500.
            SoftCurrencySpent = numberOfTries * Singleton.DataManager.ConfigManager.Viewer.GetLotterySoftPrice();
            MatsCurencyReclaimed = 0;
            CategoryDistributionList = new List<CategoryDistributon>();
            TierDistributionList = new List<TierDistribution>();
        }

        /// <summary>
        /// The tier is always counted; then the category is found by name and the item by ID inside
        /// it, and a new category or item gets a fresh entry counted as 1.
        /// </summary>
        public void AddItemToExperimentCollection(CollectibleItemDescription itemDrawn)
        {
            AddItemTierToTierDistribution(itemDrawn.itemTier);

            foreach (CategoryDistributon categoryDist in CategoryDistributionList)
            {
                // Category matching compares the strings exactly.
                if (categoryDist.CategoryName == itemDrawn.itemCategory)
                {
                    categoryDist.CategoryCount++;
                    foreach (ItemDistribution itemDist in categoryDist.ItemDistributionList)
                    {
                        if (itemDist.itemData.itemId == itemDrawn.itemId)
                        {
                            itemDist.ItemsCount++;
                            MatsCurencyReclaimed += itemDist.itemData.matsToReclaim;
                            NumberOfItemRepetition++;
                            return;
                        }
                    }

                    // This is the first draw of this item in a known category, so nothing is
                    // reclaimed.
                    categoryDist.ItemDistributionList.Add(new ItemDistribution(itemDrawn));
                    return;
                }
            }
            // Reached only when no category matched; the new entry already holds the item with a
            // count of 1.
            CategoryDistributionList.Add(new CategoryDistributon(itemDrawn));
        }

        private void AddItemTierToTierDistribution(int itemTier)
        {
            foreach (TierDistribution tierDis in TierDistributionList)
            {
                if (tierDis.Tier == itemTier)
                {
                    tierDis.ItemsCount++;
                    return;
                }
            }
            TierDistributionList.Add(new TierDistribution(itemTier));
        }

        /// <summary>
        /// Builds one multi-line string and logs it in a single call; item lines are only shown
        /// when category output is also enabled.
        /// </summary>
        public void LogExperimentResultsToConsole(bool showGeneralStats, bool showTierDistribution, bool showCategoryDistribution, bool showItemDistribution)
        {
            string logString = string.Empty;

            if (showGeneralStats)
            {
                logString += "GENERAL STATS \n";
                logString += "Experiment samples count: " + NumberOfTries + "\n";
                logString += "Number of items repetition: " + NumberOfItemRepetition + "\n";
                logString += "Soft Currency spent: " + SoftCurrencySpent + "\n";
                logString += "Mats Curency received: " + MatsCurencyReclaimed + "\n";
            }

            if (showTierDistribution)
            {
                logString += "\n TIER DISTRIBUTION \n";
                // Sorting changes the stored list order, so later tier output stays sorted.
                TierDistributionList.Sort(delegate(TierDistribution x, TierDistribution y)
                {
                    return x.Tier.CompareTo(y.Tier);
                });

                foreach (TierDistribution tierDis in TierDistributionList)
                {
                    logString += "Tier " + tierDis.Tier + " count: " + tierDis.ItemsCount + "\n";
                }
            }

            if (showCategoryDistribution)
            {
                logString += "\n ITEMS DISTRIBUTION \n";
                foreach (CategoryDistributon categoryDist in CategoryDistributionList)
                {
                    logString += "Category: " + categoryDist.CategoryName + " items drawn: " + categoryDist.CategoryCount + "\n";
                    if (showItemDistribution)
                    {
                        foreach (ItemDistribution itemDist in categoryDist.ItemDistributionList)
                        {
                            logString += "Item ID: " + itemDist.itemData.itemId + " | Item Name: " + itemDist.itemData.itemName + " | Item Tier: " + itemDist.itemData.itemTier + " | Item Repetitions: " + itemDist.ItemsCount + "\n";
                        }
                    }
                    // Shows distinct items drawn against the config size of the category, e.g.
                    // 7/20.
                    logString += "Category items collected: " + categoryDist.ItemDistributionList.Count + "/" + Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName(categoryDist.CategoryName).Count + "\n";
                    logString += "\n";
                }
            }

            DebugUtils.Log(logString);
        }
    }

    /// <summary>
    /// Either enough soft currency for a paid spin or an available free spin makes a spin possible.
    /// </summary>
    public bool CanIStartLottery()
    {
        int softPrice = Singleton.DataManager.ConfigManager.Viewer.GetLotterySoftPrice();
        if (DoIHaveEnoughSoftCurrency(softPrice))
            return true;

        if (Singleton.DataManager.ProfileManager.Viewer.CanMakeFreeLotterySpin())
            return true;

        return false;
    }

    public CollectibleItemDescription GetLotteryWinItem()
    {
        // During the lottery tutorial the fixed tutorial prize is returned instead of the pending
        // claim.
        if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.IN_LOTTERY)
        {
            return new CollectibleItemDescription(Singleton.DataManager.ConfigManager.Viewer.GetTutorialLotteryPrize());
        }

        // The pending claim is the ID stored by TryToBuyRandomCollectibleItem; an empty ID means
        // nothing is waiting to be claimed.
        string itemToClaimId = Singleton.DataManager.ProfileManager.Viewer.GetItemToClaim();

        if (string.IsNullOrEmpty(itemToClaimId))
            return null;

        CollectibleItemDescription itemToClaim = new CollectibleItemDescription(itemToClaimId);
        return itemToClaim;
    }

    /// <summary>
    /// Reads the pending prize, adds it to the collection or turns a duplicate into mats with a
    /// fly-in effect, then clears the pending claim.
    /// </summary>
    public void ClaimLotteryItem(GameObject triggerGO = null)
    {
        CollectibleItemDescription itemToClaim = GetLotteryWinItem();
        if (itemToClaim == null) return;

        // A duplicate is not added again; its reclaim value in mats is given instead, and
        // triggerGO is where that effect starts.
        if (Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(itemToClaim.itemId, itemToClaim.itemCategory))
        {
            Singleton.BIManager.LogEvent(BIManager.MENU_LOTTERY.LOTTERY_SPIN_SUCCESS, "DupSubsObrained", itemToClaim.matsToReclaim.ToString());
            ReclaimMatsForItem(itemToClaim, triggerGO);
        }
        else
        {
            Singleton.BIManager.LogEvent(BIManager.MENU_LOTTERY.LOTTERY_SPIN_SUCCESS, "ItemObtained", itemToClaim.itemId);
            Singleton.DataManager.ProfileManager.Writer.AddItemToCollection(itemToClaim.itemId, itemToClaim.itemCategory);
        }
        // Storing an empty ID clears the claim, so GetLotteryWinItem returns null until the next
        // spin, except in the tutorial.
        Singleton.DataManager.ProfileManager.Writer.AddItemToClaim(string.Empty);
    }

    private void ReclaimMatsForItem(CollectibleItemDescription redundantItem, GameObject triggerGO = null)
    {
        Singleton.ShopManager.AddCurrencyWithEffect(CurrencyType.CURRENCY_SUBS, redundantItem.matsToReclaim, triggerGO);
    }

    /// <summary>
    /// Returns the tier's reclaim value, which is 0 when the ID has no config entry.
    /// </summary>
    public int GetMatsForDuplicateItem(string itemID)
    {
        CollectibleItemDescription duplicateItem = new CollectibleItemDescription(itemID);
        if (duplicateItem != null)
            return duplicateItem.matsToReclaim;

        return -1;
    }

    /// <summary>
    /// With too few mats nothing happens; otherwise the cost animates on the counter, the item is
    /// added and OnItemCrafted fires, in that order.
    /// </summary>
    public void CraftItem(CollectibleItemDescription itemToCraft)
    {
        if (DoIHaveEnoughMats(itemToCraft.matsToCraft))
        {
            // The category checks only choose the analytics event; crafting works the same for
            // every category.
            if (itemToCraft.itemCategory == "characters")
                Singleton.BIManager.LogEvent(BIManager.MENU_COLLECTIONS.COLLECTIONS_HEROES_ITEM_BUY, "Item", itemToCraft.itemId);

            if (itemToCraft.itemCategory == "maps")
                Singleton.BIManager.LogEvent(BIManager.MENU_COLLECTIONS.COLLECTIONS_ARENAS_ITEM_BUY, "Item", itemToCraft.itemId);

            Singleton.ShopManager.AddCurrency(CurrencyType.CURRENCY_SUBS, -itemToCraft.matsToCraft, 0f);
            Singleton.DataManager.ProfileManager.Writer.AddItemToCollection(itemToCraft.itemId, itemToCraft.itemCategory);
            OnItemCrafted(itemToCraft.itemId, itemToCraft.itemCategory);
        }
    }

    public CollectibleItemDescription TryToBuyRandomCollectibleItem()
    {
        // A free spin is taken before a paid one, so no currency is spent while one is available.
        if (Singleton.DataManager.ProfileManager.Viewer.CanMakeFreeLotterySpin())
        {
            System.DateTime now = System.DateTime.Now;
            // The free spin stamp is set to the most recent 10:00 local time: today if it is 10:00
            // or later, otherwise yesterday.
            if (now.Hour >= 10)
            {
                now = new System.DateTime(now.Year, now.Month, now.Day, 10, 0, 0);
                // The stamp is milliseconds counted from DateTime tick zero, not Unix time.
                TimeSpan t = TimeSpan.FromTicks(now.Ticks);
                Singleton.DataManager.ProfileManager.Writer.SetFreeSpinTimestamp((long)t.TotalMilliseconds);
            }
            else
            {
                now = now.AddDays(-1);
                now = new System.DateTime(now.Year, now.Month, now.Day, 10, 0, 0);
                TimeSpan t = TimeSpan.FromTicks(now.Ticks);
                Singleton.DataManager.ProfileManager.Writer.SetFreeSpinTimestamp((long)t.TotalMilliseconds);
            }
            CollectibleItemDescription itemDrawn = GetRandomlyChosenItem();

            // The prize is only stored as pending; the item or its mats are granted later by
            // ClaimLotteryItem.
            Singleton.DataManager.ProfileManager.Writer.AddItemToClaim(itemDrawn.itemId);
            return itemDrawn;
        }

        int softPrice = Singleton.DataManager.ConfigManager.Viewer.GetLotterySoftPrice();
        if (DoIHaveEnoughSoftCurrency(softPrice))
        {
            // The price is taken through AddCurrency, so the counter animates at once and the
            // purchase sound plays.
            Singleton.ShopManager.AddCurrency(CurrencyType.CURRENCY_LIKES, -softPrice, 0f);

            CollectibleItemDescription itemDrawn = GetRandomlyChosenItem();

            Singleton.DataManager.ProfileManager.Writer.AddItemToClaim(itemDrawn.itemId);
            return itemDrawn;
        }

        return null;
    }

    /// <summary>
    /// Category and tier are drawn independently, then one item with that tier is picked from that
    /// category.
    /// </summary>
    public CollectibleItemDescription GetRandomlyChosenItem()
    {
        // For example, category "maps" and tier 2 lead to a pick among the maps items whose tier
        // is 2.
        string chosenCategory = GetRandomlyChosenCategoryName();
        int chosenTier = GetRandomlyChosenTier();
        List<string> itemsWithChosenTierFromCategory = new List<string>();

        List<DataManager.ConfigDataManager.CollectibleItem> itemsInCategory = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName(chosenCategory);
        for (int i = 0; i < itemsInCategory.Count; ++i)
        {
            if (itemsInCategory[i].collectibleTier == chosenTier)
                itemsWithChosenTierFromCategory.Add(itemsInCategory[i].collectibleId);
        }

        // drawn item
        if (itemsWithChosenTierFromCategory.Count > 0)
        {
            // The bounds passed are 0 and Count - 1, and whether the upper one can be returned
            // depends on MathUtils.Random.Range.
            int idx = MathUtils.Random.Range(0, itemsWithChosenTierFromCategory.Count - 1);
            return new CollectibleItemDescription(itemsWithChosenTierFromCategory[idx]);
        }

        // If the chosen category has no item of the chosen tier, category and tier are drawn anew,
        // so a paid or free spin always wins an item.
        return GetRandomlyChosenItem();
    }

    /// <summary>
    /// Weighted draw: with weights 3, 0 and 5 the total is 8, a roll of 1 to 3 picks the first
    /// category and 4 to 8 the third, while the zero-weight one is skipped.
    /// </summary>
    private string GetRandomlyChosenCategoryName()
    {
        int totalSelectionWeight = 0;
        for (int i = 0; i < Singleton.DataManager.ConfigManager.Data.collectibleData.collections.collectionCategoryList.Count; ++i)
        {
            totalSelectionWeight += Singleton.DataManager.ConfigManager.Data.collectibleData.collections.collectionCategoryList[i].categorySelectChance;
        }

        // Rolls start at 1, so with the running sum compared by <=, the first positive weight w
        // covers rolls 1 to w.
        int randomWeightValueSelection = MathUtils.Random.Range(1, totalSelectionWeight);

        int currentWeightSum = 0;
        for (int i = 0; i < Singleton.DataManager.ConfigManager.Data.collectibleData.collections.collectionCategoryList.Count; ++i)
        {
            if (Singleton.DataManager.ConfigManager.Data.collectibleData.collections.collectionCategoryList[i].categorySelectChance <= 0)
                continue;
            currentWeightSum += Singleton.DataManager.ConfigManager.Data.collectibleData.collections.collectionCategoryList[i].categorySelectChance;
            if (randomWeightValueSelection <= currentWeightSum)
                return Singleton.DataManager.ConfigManager.Data.collectibleData.collections.collectionCategoryList[i].name;
        }
        
        if (IS_DEBUG_ENABLED)
            DebugUtils.LogError("The Black Hole of collectible!!!!!");
        // When no entry matched, for example because every weight is 0, the first category is
        // returned.
        return Singleton.DataManager.ConfigManager.Data.collectibleData.collections.collectionCategoryList[0].name;
    }

    /// <summary>
    /// Same weighted draw as for categories, applied to the tier weights from the config.
    /// </summary>
    private int GetRandomlyChosenTier()
    {
        int totalSelectionWeight = 0;
        for (int i = 0; i < Singleton.DataManager.ConfigManager.Data.collectibleData.tiers.collectibleTiers.Count; ++i)
        {
            totalSelectionWeight += Singleton.DataManager.ConfigManager.Data.collectibleData.tiers.collectibleTiers[i].tierSelectChance;
        }

        int randomWeightValueSelection = MathUtils.Random.Range(1, totalSelectionWeight);

        int currentWeightSum = 0;
        for (int i = 0; i < Singleton.DataManager.ConfigManager.Data.collectibleData.tiers.collectibleTiers.Count; ++i)
        {
            if (Singleton.DataManager.ConfigManager.Data.collectibleData.tiers.collectibleTiers[i].tierSelectChance <= 0)
                continue;
            currentWeightSum += Singleton.DataManager.ConfigManager.Data.collectibleData.tiers.collectibleTiers[i].tierSelectChance;
            if (randomWeightValueSelection <= currentWeightSum)
                return Singleton.DataManager.ConfigManager.Data.collectibleData.tiers.collectibleTiers[i].tier;
        }
        
        if (IS_DEBUG_ENABLED)
            DebugUtils.LogError("The Black Hole of ELIT tiers !!!!!");
        // When no tier matched, tier 0 is returned, and GetRandomlyChosenItem draws again if the
        // category has no item of that tier.
        return 0;
    }

    /// <summary>
    /// Simulates draws with GetRandomlyChosenItem alone, so no currency, collection or pending
    /// claim is changed, and then logs every section of the results.
    /// </summary>
    public void PerformLotteryExperiment(int numberOfTries)
    {
        LotteryExperimentLog logForExperiment = new LotteryExperimentLog(numberOfTries);

        for (int i = 0; i < numberOfTries; ++i)
        {
            logForExperiment.AddItemToExperimentCollection(GetRandomlyChosenItem());
        }

        logForExperiment.LogExperimentResultsToConsole(true, true, true, true);
    }
}
