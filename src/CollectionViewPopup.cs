/*
 * Shows one collectible item, a hero or a map, in one of two modes. When browsing the collection,
 * an unowned item offers a craft button priced in materials. When claiming a lottery prize, the
 * text says whether the item is new or a duplicate. One of the two setters should run before
 * ShowPopup, because they store the item ID and tier that ShowPopup and the purchase button use to
 * pick the particle effect and sound. ShowPopup adds a scale animation on MainPanel on top of
 * BasePopup's fade.
 */
using UnityEngine;
using static DataManager.ConfigDataManager;
using static DataManager.ProfileDataManager;

public class CollectionViewPopup : BasePopup
{
    public GameObject HeroItem;
    public GameObject MapItem;
    public UnityEngine.UI.Text RarityLabel;
    public UnityEngine.UI.Text ButtonBuyPriceLabel;
    public UnityEngine.UI.Text ItemDescription;
    public UnityEngine.UI.Text ItemName;
    public GameObject AcceptButton;
    public GameObject DuplicateItemReward;
    public GameObject MainPanel;

    //particle
    public GameObject SquareParticleCommon;
    public GameObject SquareParticleRare;
    public GameObject SquareParticleLegend;

    public BlinkUI PopupBlink;
    /// <summary>
    /// Tier 0, 1 or 2 selects the common, rare or legendary particle and sound; each setter
    /// overwrites it, and otherwise it keeps the last item's value.
    /// </summary>
    private int _itemTier;
    
    /// <summary>
    /// The item last passed to a setter; ButtonPurchase crafts this ID.
    /// </summary>
    private string _itemID = string.Empty;

    /// <summary>
    /// In the lottery scene the panel starts enlarged at 1.4 and settles to 1 over 0.3; elsewhere
    /// it grows from 0.5 to 1 over the same time.
    /// </summary>
    private static float LOTTERY_START_SCALE = 1.4f;
	private static float LOTTERY_END_SCALE = 1f;
	private static float LOTTERY_SCALING_TIME = 0.3f;

    private static float START_SCALE= 0.5f;
    private static float END_SCALE = 1.0f;
    private static float SCALING_TIME= 0.3f;
    private string _newItemObtainedMsg = "NEW ITEM OBTAINED!";
    private string _duplicatedItemObtainedMsg = "DUPLICATED ITEM OBTAINED!";

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void ShowPopup (float fadeTime = 0.2f)
    {
        base.ShowPopup(fadeTime);

        GameObject particle = null;
        switch (_itemTier)
        {
            case 0:
                particle = SquareParticleCommon;
                break;
            case 1:
                particle = SquareParticleRare;
                break;
            case 2:
                particle = SquareParticleLegend;
                break;
        }

        // The tier's particle plays, including children, only in the lottery scene, where the
        // panel also shrinks into place with accelerated progress; elsewhere it grows linearly.
        if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_LOTTERY)
        {
            particle.GetComponent<ParticleSystem>().Play(true);
            MainPanel.GetComponent<ResizeBehaviour>().StartResizing(LOTTERY_START_SCALE, LOTTERY_END_SCALE, LOTTERY_SCALING_TIME, ResizeBehaviour.Progress.ACCELERETED);
        }
        else
        {
            MainPanel.GetComponent<ResizeBehaviour>().StartResizing(START_SCALE, END_SCALE, SCALING_TIME, ResizeBehaviour.Progress.LINEAR);
        }
    }

    protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    public override void HidePopup(float fadeTime = 0.2f)
    {
        base.HidePopup(fadeTime);
    }

    public void SetCollectionItemInfo(string itemID)
    {
        // Looks up the category from config, so callers need only the ID.
        SetCollectionItemInfo(itemID, Singleton.DataManager.ConfigManager.Viewer.GetItemCategoryName(itemID));
    }

    public void SetCollectionItemInfo(string itemID, string itemCategory)
    {
        // Becomes "DESCRIPTION" for an owned item; the word completes the analytics event name, so
        // an unowned map logs COLLECTIONS_ARENAS_ITEM_PRICE.
        string price_or_description = "PRICE";

        _itemID = itemID;

        CollectibleItem collectibleItem = Singleton.DataManager.ConfigManager.Viewer.GetItemDescFromCollectionById(itemID, itemCategory);
        CollectibleTier itemTier = Singleton.DataManager.ConfigManager.Viewer.GetTierDataById(collectibleItem.collectibleTier);

        RarityLabel.color = Usefull.Color.Color256(itemTier.tierPrimaryColor.R, itemTier.tierPrimaryColor.G, itemTier.tierPrimaryColor.B, itemTier.tierPrimaryColor.A);
        RarityLabel.text = itemTier.tierName;
        _itemTier = itemTier.tier;
        ItemDescription.text = collectibleItem.collectibleDesc;
        ItemName.text = collectibleItem.collectibleName;
        // Browsing hides the accept button and duplicate reward, which only
        // CraftedItemCollectedInfo turns on.
        AcceptButton.SetActive(false);
        DuplicateItemReward.SetActive(false);

        // Only an unowned item shows the price button, labelled with the tier's matsToCreate; it
        // stays visible but is not interactable when ShopManager reports too few materials.
        if (Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(itemID,itemCategory) == false)
        {
            ButtonBuyPriceLabel.transform.parent.gameObject.SetActive(true);
            ButtonBuyPriceLabel.text = itemTier.matsToCreate.ToString();

            if (Singleton.ShopManager.DoIHaveEnoughMats(itemTier.matsToCreate) == false)
            {
                ButtonBuyPriceLabel.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = false;
            }
            else
            {
                ButtonBuyPriceLabel.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
        }
        else
        {
            ButtonBuyPriceLabel.transform.parent.gameObject.SetActive(false);
            price_or_description = "DESCRIPTION";
        }

        // Only "maps" and "characters" switch the avatars and log an event; any other category
        // leaves HeroItem and MapItem as they were.
        if (itemCategory == "maps")
        {
            // Enum.Parse throws unless MENU_COLLECTIONS has a member with exactly this built name.
            var biItemBuyStateEvent = (BIManager.MENU_COLLECTIONS)System.Enum.Parse(typeof(BIManager.MENU_COLLECTIONS), "COLLECTIONS_ARENAS_ITEM_" + price_or_description);
            Singleton.BIManager.LogEvent(biItemBuyStateEvent, "Item", itemID);
            HeroItem.SetActive(false);
            MapItem.SetActive(true);
            MapItem.GetComponent<CollectionViewPopupMap>().SetMapAvatar(itemID, itemTier.tier);
        }

        if (itemCategory == "characters")
        {
            var biItemBuyStateEvent = (BIManager.MENU_COLLECTIONS)System.Enum.Parse(typeof(BIManager.MENU_COLLECTIONS), "COLLECTIONS_HEROES_ITEM_" + price_or_description);
            Singleton.BIManager.LogEvent(biItemBuyStateEvent, "Item", itemID);
            HeroItem.SetActive(true);
            MapItem.SetActive(false);
            // The hero avatar receives the ownership result, checked again here.
            HeroItem.GetComponent<CollectionViewPopupHero>().SetHeroAvatar(itemID, itemTier.tier,Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(itemID,itemCategory));
        }
    }

    public void SetItemToClaim(string itemID)
    {
        // The popup is filled for the prize first, then ShopManager is asked to claim it with the
        // MatsIco child found by name.
        CraftedItemCollectedInfo(itemID, Singleton.DataManager.ConfigManager.Viewer.GetItemCategoryName(itemID));
        Singleton.ShopManager.ClaimLotteryItem(transform.gameObject.GetChildByName("MatsIco"));
    }

    public void CraftedItemCollectedInfo(string itemID, string itemCategory)
    {
        _itemID = itemID;
        CollectibleItem collectibleItem = Singleton.DataManager.ConfigManager.Viewer.GetItemDescFromCollectionById(itemID, itemCategory);
        CollectibleTier itemTier = Singleton.DataManager.ConfigManager.Viewer.GetTierDataById(collectibleItem.collectibleTier);

        RarityLabel.color = Usefull.Color.Color256(itemTier.tierPrimaryColor.R, itemTier.tierPrimaryColor.G, itemTier.tierPrimaryColor.B, itemTier.tierPrimaryColor.A);
        RarityLabel.text = itemTier.tierName;
        _itemTier = itemTier.tier;
        // Ownership is read before SetItemToClaim calls ClaimLotteryItem, so it decides between
        // the new and the duplicate message.
        if (Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(itemID, itemCategory) == false)
        {
            // A new item gets the accept button and a sound chosen by the tier's display name;
            // only "Common", "Rare" and "Legendary" play one, and any other name just logs.
            ItemDescription.text = _newItemObtainedMsg;
            DuplicateItemReward.SetActive(false);
            AcceptButton.SetActive(true);
            //sounds
            if(itemTier.tierName == "Common")
            {
                Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.ITEM_COLLECT, float.MaxValue);
            }
            else if(itemTier.tierName == "Rare")
            {
                Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.RARE_ITEM_COLLECT, float.MaxValue);
            }
            else if(itemTier.tierName == "Legendary")
            {
                Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.LEGENDARY_ITEM_COLLECT, float.MaxValue);
            }
            else
            {
                Debug.Log("Item without Tier won on Lottery!");
            }
        }
        else
        {
            // A duplicate gets no accept button; the MatsValue text shows what ShopManager returns
            // for this duplicate.
            ItemDescription.text = _duplicatedItemObtainedMsg;
            AcceptButton.SetActive(false);
            DuplicateItemReward.SetActive(true);
            DuplicateItemReward.GetChildByName("MatsValue").GetComponent<UnityEngine.UI.Text>().text =
                Singleton.ShopManager.GetMatsForDuplicateItem(itemID).ToString();
        }

        ItemName.text = collectibleItem.collectibleName;
        // The craft button is hidden in claim mode whatever the ownership.
        ButtonBuyPriceLabel.transform.parent.gameObject.SetActive(false);

        if (itemCategory == "maps")
        {
            HeroItem.SetActive(false);
            MapItem.SetActive(true);
            MapItem.GetComponent<CollectionViewPopupMap>().SetMapAvatar(itemID, itemTier.tier);
        }

        if (itemCategory == "characters")
        {
            HeroItem.SetActive(true);
            MapItem.SetActive(false);
            // Unlike browsing mode, the hero avatar is always passed true for ownership.
            HeroItem.GetComponent<CollectionViewPopupHero>().SetHeroAvatar(itemID, itemTier.tier, true);
        }
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        // The base handles ButtonClose, which the default case below leaves out of its warning.
        base.OnButtonAction(actionType, buttonGO);

        if (actionType != ButtonTriggerControl.ButtonActionType.POINTER_UP)
            return;
            
        switch (buttonGO.name)
        {
            case "ButtonPurchase":
                GameObject particle = null;
                SoundManagerValvatix.TypeOfSFX type = SoundManagerValvatix.TypeOfSFX.NO_SOUND;
                // The tier picks both particle and sound; NO_SOUND stays for any other tier.
                switch (_itemTier)
                {
                    case 0:
                        particle = SquareParticleCommon;
                        type = SoundManagerValvatix.TypeOfSFX.ITEM_COLLECT;
                        break;
                    case 1:
                        particle = SquareParticleRare;
                        type = SoundManagerValvatix.TypeOfSFX.RARE_ITEM_COLLECT;
                        break;
                    case 2:
                        particle = SquareParticleLegend;
                        type = SoundManagerValvatix.TypeOfSFX.LEGENDARY_ITEM_COLLECT;
                        break;
                }

                // Effects and sound start before CraftItem is requested with the stored ID,
                // whatever its result.
                particle.GetComponent<ParticleSystem>().Play(true);
                Singleton.SoundManagerValvatix.PlaySFX(type, float.MaxValue);
                PopupBlink.StartMoveing(false);
                Singleton.ShopManager.CraftItem(new ShopManager.CollectibleItemDescription(_itemID));
                break;
            case "ButtonAccept":
                // The accept button, shown only after a new claim, closes with the default 0.2
                // fade.
                HidePopup();
                break;
            default:
                if (buttonGO.name != "ButtonClose")
                {
                    DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
                }
                break;
        }
    }
}
