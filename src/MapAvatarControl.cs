/*
 * Map card that shows a map portrait, a randomly chosen city background and a name tinted by the
 * map's tier, or gray "locked" text when the player does not own the map. Like the other cards, it
 * re-arms the base class tick sound whenever its scale settles at exactly 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapAvatarControl : ItemAvatarControl
{
    public Image MapGradientSprite;
    public Image MapCityBackground;

    public Text MapNameLabel;

    public Sprite[] CityBackgroundSprites;

    protected override void Update()
    {
        base.Update();

        if (transform.localScale.x == 1.0f)
        {
            canTick = true;
        }
    }

    public override void SetAvatar(string itemID, bool isAvailable)
    {
        // The random entry gets a fixed portrait and a white tint and skips the config lookup.
        if (itemID == "random")
        {
            ItemAvatarSprite.GetComponent<Image>().sprite = Resources.Load(DataManager.PathData.MapAvatarsPath + "Map_random", typeof(Sprite)) as Sprite;
            ItemAvatarSprite.GetComponent<Image>().color = Color.white;
            MapNameLabel.text = "random";

            return;
        }

        DataManager.ConfigDataManager.CollectibleItem collectibleItem = Singleton.DataManager.ConfigManager.Viewer.GetItemDescFromCollectionById(itemID, "maps");

        Sprite avatarSprite = Resources.Load(DataManager.PathData.MapAvatarsPath + itemID, typeof(Sprite)) as Sprite;

        // A map without its own portrait falls back to a shared example sprite.
        if (avatarSprite == null)
        {
            avatarSprite = Resources.Load(DataManager.PathData.MapAvatarsPath + "mapAvatarExample", typeof(Sprite)) as Sprite;
        }

        ItemAvatarSprite.GetComponent<Image>().sprite = avatarSprite;

        // The background index is drawn from MathUtils.Random.Range with bounds 0 and the array
        // length minus one.
        MapCityBackground.sprite = CityBackgroundSprites[MathUtils.Random.Range(0, CityBackgroundSprites.Length - 1)];

        if (isAvailable == true)
        {
            MapNameLabel.text = collectibleItem.collectibleName;

            // The gradient and the label both take the tier's primary color from config.
            MapGradientSprite.GetComponent<Image>().color = Singleton.DataManager.ConfigManager.Viewer.GetPrimaryColorFromTier(collectibleItem.collectibleTier);

            // Apply hardcoded color on new content
            MapNameLabel.color = Singleton.DataManager.ConfigManager.Viewer.GetPrimaryColorFromTier(collectibleItem.collectibleTier);
            ItemAvatarSprite.GetComponent<Image>().color = Color.white;
        }
        else
        {
            MapNameLabel.text = "locked";

            MapGradientSprite.GetComponent<Image>().color = Color.gray;

            // Apply hardcoded color on new content
            MapNameLabel.color = Color.gray;
        }
    }
}
