/*
 * Fills a horizontal snap scroll view with one card per daily mission from the player profile and
 * returns the index of the card to start on. The first call instantiates a card for each mission
 * under the scroll content. Later calls hide every existing card, reuse cards by position and
 * instantiate new ones only for missions beyond the current card count. ItemsCollection keeps the
 * mission ids in card order, so GetCurrentlySelectedItemFromScrollView can turn the snapped index
 * back into an id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static DataManager;


#region SELECTORS
public class DailyMissionSelector : MonoBehaviour
{
    public HorizontalScrollSnap ScrollSnapViewReference;
    public GameObject ItemAvatarPrefab;

    protected ScrollRect _scrollRectRef;
    /// <summary>
    /// Mission ids in the same order as the cards, rebuilt on every populate call.
    /// </summary>
    protected List<string> ItemsCollection;
    /// <summary>
    /// Card controls kept between calls so they can be reused instead of instantiated again.
    /// </summary>
    protected List<DailyMissionAvatarControl> _listObjectsRef = new List<DailyMissionAvatarControl>();

    public int PopulateScrollViewWithItemsAndReturnActiveMissionIndex()
    {
        if (ScrollSnapViewReference != null)
        {
            _scrollRectRef = ScrollSnapViewReference.GetComponent<ScrollRect>();
        }

        // Stays 0 when no mission is unlocked; otherwise it ends as the index of the last unlocked
        // mission. For example, statuses locked, unlocked, unlocked give 2.
        int startingItemIndex = 0;

        List<ProfileDataManager.DailyMissionDescription> retreivedMissionsList = Singleton.DataManager.ProfileManager.Viewer.GetDailyMissions();

        // A fresh build happens only when no cards exist yet; otherwise the existing cards are
        // recycled in the else branch.
        if (ItemsCollection == null || _listObjectsRef.Count == 0)
        {
            ItemsCollection = new List<string>();

            for (int i = 0; i < retreivedMissionsList.Count; i++)
            {
                ItemsCollection.Add(retreivedMissionsList[i].missionDescription.missionId);

                GameObject newItem = Object.Instantiate(ItemAvatarPrefab);
                newItem.name = "Mission_" + i;

                _listObjectsRef.Add(newItem.GetComponent<DailyMissionAvatarControl>());
                _listObjectsRef[i].SetDailyMissionAvatar(retreivedMissionsList[i]);

                newItem.transform.SetParent(_scrollRectRef.content);
                newItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
                newItem.transform.localScale = Vector3.one;

                if (retreivedMissionsList[i].missionStatus == (int)ProfileDataManager.MissionStatusEnum.UNLOCKED)
                {
                    startingItemIndex = i;
                }
            }
        }
        else
        {
            ItemsCollection.Clear();

            // Hiding every card first means that a shorter new list leaves the extra cards hidden.
            // For example, 3 missions against 5 cards keep cards 3 and 4 hidden.
            for (int i = 0; i < _listObjectsRef.Count; i++)
            {
                _listObjectsRef[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < retreivedMissionsList.Count; i++)
            {
                ItemsCollection.Add(retreivedMissionsList[i].missionDescription.missionId);

                // On reuse the status is asked from the profile by mission id, while the first
                // build reads the status stored on the description.
                if (Singleton.DataManager.ProfileManager.Viewer.GetDailyMissionStatus(retreivedMissionsList[i].missionDescription.missionId) == ProfileDataManager.MissionStatusEnum.UNLOCKED)
                {
                    startingItemIndex = i;
                }

                // A position that already has a card reuses it, with its scale reset to one like a
                // new card.
                if (_listObjectsRef.Count > i)
                {
                    _listObjectsRef[i].gameObject.SetActive(true);
                    _listObjectsRef[i].SetDailyMissionAvatar(retreivedMissionsList[i]);
                    _listObjectsRef[i].gameObject.transform.localScale = Vector3.one;
                }
                else
                {
                    GameObject newItem = Object.Instantiate(ItemAvatarPrefab);
                    newItem.name = "Mission_" + i;

                    _listObjectsRef.Add(newItem.GetComponent<DailyMissionAvatarControl>());
                    _listObjectsRef[i].SetDailyMissionAvatar(retreivedMissionsList[i]);

                    newItem.transform.SetParent(_scrollRectRef.content);
                    newItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
                    newItem.transform.localScale = Vector3.one;
                }

            }
        }

        return startingItemIndex;
    }

    /// <summary>
    /// Only valid after a populate call, because the snapped index is looked up directly in
    /// ItemsCollection and must be within the current mission count.
    /// </summary>
    public string GetCurrentlySelectedItemFromScrollView()
    {
        return ItemsCollection[ScrollSnapViewReference.CurrentItem()];
    }
}
#endregion
