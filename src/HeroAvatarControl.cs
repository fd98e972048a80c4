/*
 * Character card for a selector that shows a static portrait, a name and colors, and swaps the
 * portrait for an animated character prefab while the card is selected. LoadHeroAnimation starts a
 * background load, and Update polls it every frame. When the load finishes, Update instantiates
 * the prefab at zero scale under HeroAnimationNode and shows it two frames later, hiding the
 * portrait; UnloadHeroAnimation reverses this. SetAvatar must run before LoadHeroAnimation because
 * it stores the id used as the prefab path, and PerformAdditionalSetup supplies the highlight
 * color that the blink images copy.
 */
using UnityEngine;
using UnityEngine.UI;
using static DataManager;

public class HeroAvatarControl : ItemAvatarControl
{
    public GameObject HeroBackgroundSprite;
    public GameObject HeroBackgroundRotatedSprite;
    public GameObject HeroHighlightSprite;
    public GameObject HeroName;
    public GameObject Blinks;
    public Transform HeroAnimationNode;

    /// <summary>
    /// Pending background load; it is null when nothing is loading or once the result has been
    /// used.
    /// </summary>
    private ResourceRequest _characterPrefabLoadOperation;
    private GameObject _instantiatedAnimation;
    private string _characterID;
    /// <summary>
    /// Frames counted since the animation was instantiated; reset on each load.
    /// </summary>
    private int _iFramesDelay;
    
    /// <summary>
    /// Dark tint applied to the portrait of a character the player does not own.
    /// </summary>
    private Color _lockedCharacterColor = new Color(38.0f / 255.0f, 34.0f / 255.0f, 51.0f / 255.0f);

    protected override void Update()
    {
        base.Update();

        // The exact comparison with 0.7 re-arms the base class tick sound only once the card is
        // back at that scale.
        if (transform.localScale.x == 0.7f)
        {
            canTick = true;
        }

        if (_characterPrefabLoadOperation != null && _characterPrefabLoadOperation.isDone)
        {
            // When nothing loads under the character id, the example character prefab is requested
            // instead and picked up on a later frame.
            if (_characterPrefabLoadOperation.asset == null)
            {
                _characterPrefabLoadOperation = Resources.LoadAsync<GameObject>(PathData.PrefabDataUICharacter + "ExampleCharacterPrefab");
                return;
            }

            GameObject characterAnimationPrefab = _characterPrefabLoadOperation.asset as GameObject;

            _instantiatedAnimation = Instantiate(characterAnimationPrefab);

            _instantiatedAnimation.transform.SetParent(HeroAnimationNode);
            _instantiatedAnimation.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // Zero scale keeps the instance invisible until the frame delay below runs out.
            _instantiatedAnimation.transform.localScale = Vector3.zero;

            _instantiatedAnimation.transform.localRotation = Quaternion.identity;

            _characterPrefabLoadOperation = null;
        }

        if (_instantiatedAnimation != null)
        {
            // Trace: the frame that instantiates moves the counter from 0 to 1 and the next frame
            // from 1 to 2. The third frame sees 2, shows the animation and hides the portrait.
            // After that the counter is past 2, so this runs only once per load.
            if (_iFramesDelay == 2)
            {
                _instantiatedAnimation.transform.localScale = Vector3.one;
                ItemAvatarSprite.SetActive(false);
            }

            _iFramesDelay++;
        }
    }

    public override void SetAvatar(string itemID, bool isAvailable)
    {
        _characterID = itemID;

        // The random entry gets its own portrait and label and keeps whatever tint it already has.
        if (itemID == "random")
        {
            ItemAvatarSprite.GetComponent<Image>().sprite = Resources.Load(PathData.CharacterItemsPath + "Random", typeof(Sprite)) as Sprite;
            HeroName.GetComponent<Text>().text = "random";

            return;
        }

        ConfigDataManager.CollectibleItem collectibleItem = Singleton.DataManager.ConfigManager.Viewer.GetItemDescFromCollectionById(itemID, "characters");

        HeroName.GetComponent<Text>().text = collectibleItem.collectibleName;
        
        Sprite avatarSprite = Resources.Load(PathData.CharacterItemsPath + itemID, typeof(Sprite)) as Sprite;

        // A character without its own portrait falls back to a shared default sprite.
        if (avatarSprite == null)
        {
            avatarSprite = Resources.Load(PathData.CharacterItemsPath + "Luchador", typeof(Sprite)) as Sprite;
        }

        ItemAvatarSprite.GetComponent<Image>().sprite = avatarSprite;

        if (!isAvailable)
        {
            ItemAvatarSprite.GetComponent<Image>().color = _lockedCharacterColor;
            HeroName.GetComponent<Text>().text = "locked";

            return;
        }
        
        // Apply hardcoded color on new content
        ItemAvatarSprite.GetComponent<Image>().color = Color.white;
        HeroName.GetComponent<Text>().text = collectibleItem.collectibleName;        
    }

    public void PerformAdditionalSetup(Color backgroundColor, Color highlightColor, float characterRotation)
    {
        HeroBackgroundSprite.GetComponent<Image>().color = backgroundColor;
        Color backSpriteColor = backgroundColor;
        // The rotated backdrop uses the background color at 30% opacity.
        backSpriteColor.a = 0.3f;

        HeroBackgroundRotatedSprite.GetComponent<Image>().color = backSpriteColor;
        HeroHighlightSprite.GetComponent<Image>().color = highlightColor;
        HeroName.GetComponent<Text>().color = highlightColor;

        // The portrait and the animation node get the same Y rotation, so the animated character
        // faces the same way as the still.
        ItemAvatarSprite.transform.localRotation = Quaternion.Euler(0.0f, characterRotation, 0.0f);
        HeroAnimationNode.transform.localRotation = Quaternion.Euler(0.0f, characterRotation, 0.0f);
    }

    public void LoadHeroAnimation()
    {
        _characterPrefabLoadOperation = Resources.LoadAsync<GameObject>(PathData.PrefabDataUICharacter + _characterID);
        _iFramesDelay = 0;

        Blinks.SetActive(true);

        // Each blink image takes the current highlight color, which PerformAdditionalSetup sets.
        foreach (Image blinkImage in Blinks.GetComponentsInChildren<Image>())
        {
            blinkImage.color = HeroHighlightSprite.GetComponent<Image>().color;
        }
    }

    public void UnloadHeroAnimation()
    {
        // The pending load is cleared first, so a load that finishes later is not instantiated
        // after the unload.
        _characterPrefabLoadOperation = null;
        ItemAvatarSprite.SetActive(true);
        DestroyObject(_instantiatedAnimation);
        _instantiatedAnimation = null;

        Blinks.SetActive(false);
    }
}
