/*
 * Fills a horizontal snap scroll view with one card per mission in a config category and returns
 * the index of the card to start on. The first call, or any call while no ids are stored,
 * instantiates a card per mission. Later calls hide every card, reuse cards by position and
 * instantiate new ones only past the current card count. ItemsCollection keeps mission ids in card
 * order so the snapped index can be turned back into an id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static DataManager;

#region SELECTORS
public class MissionSelector : MonoBehaviour
{
    public HorizontalScrollSnap ScrollSnapViewReference;
    public GameObject ItemAvatarPrefab;

    protected ScrollRect _scrollRectRef;
    protected List<string> ItemsCollection;
    /// <summary>
    /// Card controls kept between calls; on reuse, card i is filled with mission i of the latest
    /// list.
    /// </summary>
    protected List<MissionAvatarControl> _listObjectsRef = new List<MissionAvatarControl>();

    public int PopulateScrollViewWithItemsAndReturnActiveMissionIndex(int categoryNumber)
    {
        if (ScrollSnapViewReference != null)
        {
            _scrollRectRef = ScrollSnapViewReference.GetComponent<ScrollRect>();
        }

        // Index of the last mission whose profile status is UNLOCKED, or 0 when none is. For
        // example, statuses completed, unlocked, locked give 1.
        int startingItemIndex = 0;

        // The config is asked for the argument plus one, so an argument of 0 requests category 1.
        List<ConfigDataManager.MissionDescription> retreivedMissionsList = Singleton.DataManager.ConfigManager.Viewer.GetMissionListByCategoryNumber(categoryNumber + 1);

        if (ItemsCollection == null || ItemsCollection.Count == 0)
        {
            ItemsCollection = new List<string>();

            for (int i = 0; i < retreivedMissionsList.Count; i++)
            {
                ItemsCollection.Add(retreivedMissionsList[i].missionId);

                GameObject newItem = Object.Instantiate(ItemAvatarPrefab);
                newItem.name = "Mission_" + i;

                _listObjectsRef.Add(newItem.GetComponent<MissionAvatarControl>());
                _listObjectsRef[i].SetMissionAvatar(retreivedMissionsList[i]);

                newItem.transform.SetParent(_scrollRectRef.content);
                newItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
                newItem.transform.localScale = Vector3.one;

                if (Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(retreivedMissionsList[i].missionId) == ProfileDataManager.MissionStatusEnum.UNLOCKED)
                {
                    startingItemIndex = i;
                }
            }
        }
        else
        {
            ItemsCollection.Clear();

            // Hiding every card first leaves cards beyond the new list hidden. For example, 5
            // cards and 3 missions keep cards 3 and 4 hidden.
            for (int i = 0; i < _listObjectsRef.Count; i++)
            {
                _listObjectsRef[i].gameObject.SetActive(false);
            }

            for(int i=0; i < retreivedMissionsList.Count; i++)
            {
                ItemsCollection.Add(retreivedMissionsList[i].missionId);

                if (Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(retreivedMissionsList[i].missionId) == ProfileDataManager.MissionStatusEnum.UNLOCKED)
                {
                    startingItemIndex = i;
                }

                // With 5 cards and 7 missions, cards 0 to 4 are reused and 2 new cards are created
                // for indices 5 and 6.
                if (_listObjectsRef.Count > i)
                {
                    _listObjectsRef[i].gameObject.SetActive(true);
                    _listObjectsRef[i].SetMissionAvatar(retreivedMissionsList[i]);
                    // Reused cards get their scale reset to one, like newly created ones.
                    _listObjectsRef[i].gameObject.transform.localScale = Vector3.one;
                }
                else
                {
                    GameObject newItem = Object.Instantiate(ItemAvatarPrefab);
                    newItem.name = "Mission_" + i;

                    _listObjectsRef.Add(newItem.GetComponent<MissionAvatarControl>());
                    _listObjectsRef[i].SetMissionAvatar(retreivedMissionsList[i]);

                    newItem.transform.SetParent(_scrollRectRef.content);
                    newItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
                    newItem.transform.localScale = Vector3.one;
                }

            }
        }

        return startingItemIndex;
    }

    /// <summary>
    /// Valid only after a populate call, with the snapped index inside the current mission count.
    /// </summary>
    public string GetCurrentlySelectedItemFromScrollView()
    {
        return ItemsCollection[ScrollSnapViewReference.CurrentItem()];
    }
}
#endregion
