/*
 * One card on the lottery reel. It shows either a random shop item or the current lottery prize,
 * loads its sprite and tints its name and frame by tier. SetRandomItem and SetWinLotteryItemItem
 * both pass their choice to SetItem. SetItem scales and places the image by category, loads the
 * sprite, then calls SetItemColor. The caller passes back the name that SetRandomItem returned, so
 * a card never shows the same item as the card filled just before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotteryItem : MonoBehaviour {

	public GameObject itemImage;
    public GameObject itemImageBack;
    public GameObject itemName;

    public GameObject itemBackground;
    public GameObject bottomStripe;
    public GameObject bottomGlow;

    public bool canTick;

    public Sprite[] backgroundItemSprites;

	/// <summary>
	/// The description most recently applied by SetItem.
	/// </summary>
	private ShopManager.CollectibleItemDescription _itemDesc;

	void Start()
	{
		Reset();

	}

    public void SetText(string sText)
    {
    }

	public void Reset()
	{
	}

	/// <summary>
	/// Draws from the shop until the name differs from lastItemName, applies that item and returns
	/// its name for the next call. Example: with last "A" and draws "A", "A", "B", the card shows B
	/// and "B" is returned.
	/// </summary>
	public string SetRandomItem( string lastItemName = "")
	{
        ShopManager.CollectibleItemDescription newItemDesc = Singleton.ShopManager.GetRandomlyChosenItem();

        while (newItemDesc.itemName == lastItemName)
        {
            newItemDesc = Singleton.ShopManager.GetRandomlyChosenItem();
        }

        SetItem(newItemDesc);
        
        return newItemDesc.itemName;
    }

    /// <summary>
    /// Shows whatever the shop reports as the lottery prize. A prize in the "characters" category
    /// also notifies the rate-us manager.
    /// </summary>
    public void SetWinLotteryItemItem()
    {
        Debug.Log("Set win item" + Singleton.ShopManager.GetLotteryWinItem().itemName);
        SetItem(Singleton.ShopManager.GetLotteryWinItem());


        if (Singleton.ShopManager.GetLotteryWinItem().itemCategory == "characters")
        {
            Singleton.RateThisAppManager.RateUsSecondScenarioPotential();
        }
    }


    /// <summary>
    /// The sprite path is UISpritesPath plus a category folder plus the item id. A category other
    /// than "characters" or "maps" loads from the bare base path and leaves scale and position as
    /// they were. A tier outside 0 to 2 keeps the previous colours.
    /// </summary>
    public void SetItem(ShopManager.CollectibleItemDescription itemDesc)
    {
		_itemDesc = itemDesc;

        itemName.GetComponent<Text>().text = itemDesc.itemName;


        string sUIPath = DataManager.PathData.UISpritesPath;

        switch (itemDesc.itemCategory)
        {
            case "characters":
                sUIPath += "CharacterItems/" + itemDesc.itemId;
                itemImage.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                // The Y offset is scaled by the 0.8 image scale and then lowered by 30. Example:
                // offset 50 gives 50 * 0.8 - 30 = 10.
                Usefull.SetLocalPosition(itemImage, itemDesc.imageOffsetX, itemDesc.imageOffsetY * itemImage.transform.localScale.y - 30f );
                itemImageBack.SetActive(false);

                break;

            case "maps":
                sUIPath += "MapAvatars/" + itemDesc.itemId;
                itemImage.transform.localScale = new Vector3(0.4f, 0.4f, 1f);

                itemImageBack.SetActive(true);

                itemImageBack.transform.localScale =  itemImage.transform.localScale;
                // A backdrop is picked at random each time a map is shown. The int Random.Range
                // excludes its upper bound, so every index is valid.
                itemImageBack.GetComponent<Image>().sprite = backgroundItemSprites[Random.Range(0, backgroundItemSprites.Length)];
               

                Usefull.SetLocalPosition(itemImage, itemDesc.imageOffsetX, itemDesc.imageOffsetY - 130f);

                 // The backdrop copies the image's position only after the image has been placed,
                 // so the two stay aligned.
                 itemImageBack.transform.localPosition = itemImage.transform.localPosition;


                break;
        }

        

        itemImage.GetComponent<Image>().sprite = Resources.Load<Sprite>(sUIPath);

        switch (itemDesc.itemTier)
        {
            case 0:
                SetItemColor(DataManager.ColorData.CommonItemColor);
                break;
            case 1:
                SetItemColor(DataManager.ColorData.RareItemColor);
                break;
            case 2:
                SetItemColor(DataManager.ColorData.LegendaryItemColor);
                break;
        }
	}

	public void ThisItemWin()
	{
    }

	
	/// <summary>
	/// Only RGB is replaced on each graphic. Each one keeps its own current alpha, so a tier change
	/// never changes transparency.
	/// </summary>
	private void SetItemColor(Color color)
    {
        itemName.GetComponent<Text>().color = new Color(color.r, color.g, color.b, itemName.GetComponent<Text>().color.a);
        itemBackground.GetComponent<Image>().color = new Color(color.r, color.g, color.b, itemBackground.GetComponent<Image>().color.a);

        bottomStripe.GetComponent<Image>().color = new Color(color.r, color.g, color.b, bottomStripe.GetComponent<Image>().color.a);
        bottomGlow.GetComponent<Image>().color = new Color(color.r, color.g, color.b, bottomGlow.GetComponent<Image>().color.a);
    }
}
