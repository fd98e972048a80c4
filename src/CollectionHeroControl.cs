/*
 * Builds hero cards for the collection screen by filling the avatar hook that the base card's
 * SetItem calls. It loads the character sprite by item id and tints the background and the
 * selection highlight from the item's tier. It also stretches the sprite using the vertical offset
 * from the item's description. The category string "characters" selects which collection and
 * ownership lookups the base class uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionHeroControl : CollectionItemControl {

    public Image HeroBackground;
    public Image HeroSelectionHighlight;

    protected override void SetItemsAvatar(string itemId, int tier)
    {
        string heroAssetPath = DataManager.PathData.CharacterItemsPath + itemId;

        Sprite itemSprite = Resources.Load<Sprite>(heroAssetPath);
        // Resources.Load returns null for a missing asset, so an unknown id falls back to a fixed
        // sprite in the same folder.
        if (itemSprite == null)
        {
            itemSprite = Resources.Load<Sprite>(DataManager.PathData.CharacterItemsPath + "Batman");
        }

        ItemsSprite.sprite = itemSprite;
        HeroBackground.color = Singleton.DataManager.ConfigManager.Viewer.GetSecondaryColorFromTier(tier);
        HeroBackground.GetComponent<BackgroundBlinker>().SaveCurrentColor();

        ShopManager.CollectibleItemDescription ColDesc = new ShopManager.CollectibleItemDescription(itemId);

        // Top offset uses the absolute offset plus 80 and bottom uses the raw offset minus 20: for
        // imageOffsetY = -30, offsetMax.y = 110 and offsetMin.y = -50.
        ItemsSprite.rectTransform.offsetMax = new Vector2(ItemsSprite.rectTransform.offsetMax.x , Mathf.Abs(ColDesc.imageOffsetY) + 80);
        ItemsSprite.rectTransform.offsetMin = new Vector2(ItemsSprite.rectTransform.offsetMin.x , ColDesc.imageOffsetY - 20);

        // Unowned heroes get the locked highlight; owned heroes get the tier's primary colour.
        if( Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection( itemId , GetItemCategoryName() ) == false )
        {
            HeroSelectionHighlight.color = LockedColor;
        }
        else
        {
            HeroSelectionHighlight.color = Singleton.DataManager.ConfigManager.Viewer.GetPrimaryColorFromTier(tier);
        }    
    }

    protected override string GetItemCategoryName()
    {
        return "characters";
    }
}
