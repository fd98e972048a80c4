/*
 * Character selector that passes the player colors and rotation to each hero card and keeps at
 * most one card animating. Selecting an owned entry loads its animation after unloading the
 * previous one, and starting a drag on the scroll view unloads it.
 */
using static DataManager;
using UnityEngine;
public class HeroSelector : ItemSelector
{
    public Color PlayerColorMain;
    public Color PlayerColorSecondary;
    public float PlayerAvatarRotation;

    /// <summary>
    /// Index of the card whose animation is loaded, or -1 when none is.
    /// </summary>
    private int _selectedHeroIndex = -1;

    protected override void PerformAdditionalSetupForCollectionItem(GameObject newCollectionItem)
    {
        base.PerformAdditionalSetupForCollectionItem(newCollectionItem);

        // The secondary color becomes the card background and the main color becomes the
        // highlight.
        newCollectionItem.GetComponent<HeroAvatarControl>().PerformAdditionalSetup(PlayerColorSecondary, PlayerColorMain, PlayerAvatarRotation);
    }

    public override void OnItemSelected(int itemIndex)
    {
        base.OnItemSelected(itemIndex);

        if (_selectedHeroIndex >= 0) { OnItemDeselected(); }

        // A locked entry is selected without loading an animation, so the index stays -1 after the
        // deselect above.
        if (ItemsCollection[itemIndex].IsAvailable)
        {
            _selectedHeroIndex = itemIndex;
            ScrollSnapViewReference.GetItemFromIndex(itemIndex).GetComponent<HeroAvatarControl>().LoadHeroAnimation();
        }
    }

    public override void OnItemDeselected()
    {
        base.OnItemDeselected();

        if (_selectedHeroIndex == -1) { return; }

        ScrollSnapViewReference.GetItemFromIndex(_selectedHeroIndex).GetComponent<HeroAvatarControl>().UnloadHeroAnimation();
        _selectedHeroIndex = -1;
    }
}
