/*
 * Fills a horizontal snap scroll view with one purchase card per shop entry from config and
 * listens for the in-app manager's initialization to refresh the cards. Each populate call starts
 * a new id list and a new card list. RefreshPricesAfterInit then reapplies the shop data to the
 * cards by index, which relies on the shop list keeping the same order and length as when the
 * cards were built.
 */
using System.Collections.Generic;
using static DataManager;
using UnityEngine;
using UnityEngine.UI;

#region SELECTORS
public class PurchaseSelector : MonoBehaviour
{
    public HorizontalScrollSnap ScrollSnapViewReference;
    public GameObject ItemAvatarPrefab;

    protected ScrollRect _scrollRectRef;
    protected List<string> ItemsCollection;
    /// <summary>
    /// Card controls from the latest populate call, in shop list order.
    /// </summary>
    protected List<PurchaseAvatarControl> _listObjectsRef = new List<PurchaseAvatarControl>();

    public int PopulateScrollViewWithItemsAndReturnActivePurchaseIndex()
    {
        if (ScrollSnapViewReference != null)
        {
            _scrollRectRef = ScrollSnapViewReference.GetComponent<ScrollRect>();
        }

        // Returned unchanged, because nothing in the method alters it.
        int startingItemIndex =1;

        List<ConfigDataManager.IapDescription> retreivedPurchasesList = Singleton.DataManager.ConfigManager.Viewer.GetShopList();

        // Both lists are rebuilt from scratch on every call, so their indices match the current
        // shop list.
        ItemsCollection = new List<string>();
        _listObjectsRef.Clear();

        for (int i = 0; i < retreivedPurchasesList.Count; i++)
        {
            ItemsCollection.Add(retreivedPurchasesList[i].shopId);
            Debug.Log("Instantiate purchase");

            GameObject newItem = Object.Instantiate(ItemAvatarPrefab);
            newItem.name = "likepack" + i;

            _listObjectsRef.Add(newItem.GetComponent<PurchaseAvatarControl>());

            newItem.transform.SetParent(_scrollRectRef.content);

            // Card data is applied after the card is parented to the scroll content.
            _listObjectsRef[i].SetPurchaseData(retreivedPurchasesList[i]);

            newItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
            newItem.transform.localScale = Vector3.one;
        }

        // Removed before it is added, so a repeated call keeps one subscription, which OnDestroy
        // removes; this runs after the cards exist so the refresh has targets.
        Singleton.InAppManager.InAppInitedEvent -= RefreshPricesAfterInit;
        Singleton.InAppManager.InAppInitedEvent += RefreshPricesAfterInit;

        return startingItemIndex;
    }
    
    private void OnDestroy()
    {
        Singleton.InAppManager.InAppInitedEvent -= RefreshPricesAfterInit;
    }

    /// <summary>
    /// Reapplies the full data to each card, which replaces any prices shown before the in-app
    /// manager was ready.
    /// </summary>
    private void RefreshPricesAfterInit()
    {
        List<ConfigDataManager.IapDescription> retreivedPurchasesList = Singleton.DataManager.ConfigManager.Viewer.GetShopList();
        for (int i=0; i< retreivedPurchasesList.Count; i++)
        {
            _listObjectsRef[i].SetPurchaseData(retreivedPurchasesList[i]);
        }
    }

    /// <summary>
    /// The snapped index maps directly into the list of shop ids.
    /// </summary>
    public string GetCurrentlySelectedItemFromScrollView()
    {
        return ItemsCollection[ScrollSnapViewReference.CurrentItem()];
    }
}
#endregion
