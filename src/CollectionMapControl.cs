/*
 * Builds map cards for the collection screen. It loads the map avatar by id, with an example
 * sprite as fallback, and tints the border with the tier's primary colour. It also picks a random
 * city backdrop, and its category is "maps".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CollectionMapControl : CollectionItemControl
{
    public Image MapBorderSprite;
    public Image MapBackgroundCity;

    public Sprite[] BackgroundCitySprites;

    protected override void SetItemsAvatar(string itemId, int tier)
    {
        string mapAssetPath = DataManager.PathData.MapAvatarsPath + itemId;

        Sprite itemSprite = Resources.Load<Sprite>(mapAssetPath);
        if (itemSprite == null)
        {
            itemSprite = Resources.Load<Sprite>(DataManager.PathData.MapAvatarsPath + "mapAvatarExample");
        }

        ItemsSprite.sprite = itemSprite;
        MapBorderSprite.color = Singleton.DataManager.ConfigManager.Viewer.GetPrimaryColorFromTier(tier);
        // A new backdrop is drawn on every call, so the same map can show a different city each
        // time it is set.
        MapBackgroundCity.sprite = BackgroundCitySprites[MathUtils.Random.Range(0, BackgroundCitySprites.Length - 1)];
    }

    protected override string GetItemCategoryName()
    {
        return "maps";
    }
}
