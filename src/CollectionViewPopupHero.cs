using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hero picture of CollectionViewPopup: the hero's sprite on its tier colours, dimmed while the
/// hero is not owned.
/// </summary>
public class CollectionViewPopupHero : MonoBehaviour
{
    public Image ItemsSprite;
    public Image HeroBackground;
    public Image HeroSelectionHighlight;
    public Color LockedColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);

    public void SetHeroAvatar(string itemId, int tier, bool owned)
    {
        ItemsSprite.sprite = Resources.Load<Sprite>(DataManager.PathData.CharacterItemsPath + itemId);
        HeroBackground.color = Singleton.DataManager.ConfigManager.Viewer.GetSecondaryColorFromTier(tier);

        if (owned)
        {
            ItemsSprite.color = Color.white;
            HeroSelectionHighlight.color = Singleton.DataManager.ConfigManager.Viewer.GetPrimaryColorFromTier(tier);
        }
        else
        {
            ItemsSprite.color = LockedColor;
            HeroSelectionHighlight.color = LockedColor;
        }
    }
}
