/*
 * Provides the shared base for collection-screen cards. SetItem stores the id and reads the item's
 * config entry from the subclass's category. It then lets the subclass draw the avatar, and
 * switches the action button between two looks. An unowned item shows a green button with the
 * crafting coin price and a locked tint. An owned item shows a purple button with its name and a
 * white sprite. Start and OnDestroy add and remove the button-action handler. On pointer-up it
 * opens the collection view popup for the stored id, so SetItem must run before the button can
 * show the right item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class CollectionItemControl : MonoBehaviour
{

    public Image ItemsSprite;

    public Button ItemActionButton;
    public Image ItemActionButtonPurpleSprite;
    public Image ItemActionButtonGreenSprite;
    public Text ItemActionButtonPriceLabel;
    public Text ItemActionButtonNameLabel;

    public Color LockedColor;

    /// <summary>
    /// Stays empty until SetItem runs, and the popup receives this value.
    /// </summary>
    private string _itemId = String.Empty;

    public void Start()
    {
        ItemActionButton.GetComponent<ButtonTriggerControl>().OnButtonAction += OnButtonAction;
    }

    public void OnDestroy()
    {
        ItemActionButton.GetComponent<ButtonTriggerControl>().OnButtonAction -= OnButtonAction;
    }
    
    private void OnButtonAction( ButtonTriggerControl.ButtonActionType actionType , GameObject buttonGO )
    {
        // Only pointer-up opens the popup; other action types are ignored.
        if( actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP )
        {
            Singleton.GuiManager.CollectionViewPopup.ShowPopup( 0.2f );
            Singleton.GuiManager.CollectionViewPopup.GetComponent< CollectionViewPopup >().SetCollectionItemInfo( _itemId , GetItemCategoryName() );
        }
    }

    public void SetItem( string itemID )
    {
        _itemId = itemID;
        
        DataManager.ConfigDataManager.CollectibleItem CollectionData = Singleton.DataManager.ConfigManager.Viewer.GetItemDescFromCollectionById( itemID , GetItemCategoryName() );       
        
        //设置头像
        SetItemsAvatar( itemID , CollectionData.collectibleTier );
        
        //如果玩家的集合没有该item
        if( Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection( itemID , GetItemCategoryName() ) == false )
        {
            ItemActionButtonPurpleSprite.gameObject.SetActive( false );
            ItemActionButtonGreenSprite.gameObject.SetActive( true );
            // The button's target graphic is switched to the visible sprite so its state
            // transitions tint what the player sees.
            ItemActionButton.targetGraphic = ItemActionButtonGreenSprite;
            
            ItemActionButtonNameLabel.gameObject.SetActive( false );
            ItemActionButtonPriceLabel.gameObject.SetActive( true );
            
            int coins = 0, materials = 0;
            // The crafting cost depends only on the tier, so all items of one tier show the same
            // coin price.
            Singleton.DataManager.ConfigManager.Viewer.GetItemCraftingStatsByTier( CollectionData.collectibleTier , out coins , out materials );
            ItemActionButtonPriceLabel.text = coins.ToString();
                        
            ItemsSprite.color = LockedColor;
        }
        else
        {
            ItemActionButtonPurpleSprite.gameObject.SetActive( true );
            ItemActionButtonGreenSprite.gameObject.SetActive( false );
            ItemActionButton.targetGraphic = ItemActionButtonPurpleSprite;

            ItemActionButtonNameLabel.gameObject.SetActive( true );
            ItemActionButtonPriceLabel.gameObject.SetActive( false );
            ItemActionButtonNameLabel.text = CollectionData.collectibleName;
            
            ItemsSprite.color = Color.white;
        }

    }

    /// <summary>
    /// The category name keys every config and ownership lookup in this class.
    /// </summary>
    protected abstract string GetItemCategoryName();
    /// <summary>
    /// Receives the tier read from config in SetItem.
    /// </summary>
    protected abstract void SetItemsAvatar(string itemId, int tier);
}
