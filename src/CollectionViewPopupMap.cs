using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arena picture of CollectionViewPopup: the map's avatar (or the example avatar when it has
/// none) in a border of its tier colour.
/// </summary>
public class CollectionViewPopupMap : MonoBehaviour
{
    public Image ItemsSprite;
    public Image MapBorderSprite;

    public void SetMapAvatar(string itemId, int tier)
    {
        Sprite itemSprite = Resources.Load<Sprite>(DataManager.PathData.MapAvatarsPath + itemId);
        if (itemSprite == null)
        {
            itemSprite = Resources.Load<Sprite>(DataManager.PathData.MapAvatarsPath + "mapAvatarExample");
        }

        ItemsSprite.sprite = itemSprite;
        MapBorderSprite.color = Singleton.DataManager.ConfigManager.Viewer.GetPrimaryColorFromTier(tier);
    }
}
