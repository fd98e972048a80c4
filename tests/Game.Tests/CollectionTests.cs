/*
 * Walks the menu's collection screen to check that a hero the player lacks can be crafted only
 * once the player's mats cover its tier's cost. The cost comes from config and is checked first on
 * the locked slot's price label, then on the popup. The purchase is tried with no mats and must
 * change nothing; it is tried again after granting cost + 20, and must leave exactly 20. The test
 * ends on the arena tab, where map slots take the place of hero slots.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CollectionTests
{
    // Heroes and arenas, owned and locked cards; a locked card's craft is refused while the mats
    // fall short and, once they suffice, spends the tier's matsToCreate and unlocks it.
    [Fact]
    public void ALockedItemIsCraftedForItsTiersMatsOnlyWhenTheyAreEnough()
    {
        GameHost host = GameRun.Menu();
        DataManager.ProfileDataManager.ProfileDataViewer profile = Singleton.DataManager.ProfileManager.Viewer;
        DataManager.ConfigDataManager.ConfigDataViewer config = Singleton.DataManager.ConfigManager.Viewer;
        // Index 1 is the second hero, which the screen shows in HeroSlot2: the slot names count
        // from 1 while CollectionHeroes counts from 0.
        DataManager.ConfigDataManager.CollectibleItem hero = config.GetItemListFromCategoryByName("characters")[1];
        int cost, reclaim;
        config.GetItemCraftingStatsByTier(hero.collectibleTier, out cost, out reclaim);
        Assert.False(profile.IsItemAlreadyInPlayersCollection(hero.collectibleId, "characters"));

        host.Command("press CollectionButton");
        // The slots are only built after the press, so the test polls for up to 3 seconds before
        // reading them.
        Assert.True(host.Until(() => GameObject.Find("HeroSlot2") != null, 3f));
        CollectionsInputController screen = Object.FindObjectOfType<CollectionsInputController>();
        // Only slots that are active count, so every configured hero has exactly one visible slot.
        Assert.Equal(config.GetItemListFromCategoryByName("characters").Count, screen.CollectionHeroes.Count(slot => slot.gameObject.activeSelf));
        // An owned hero's slot shows its name label, and a locked hero's slot shows its price
        // label.
        Assert.True(screen.CollectionHeroes[0].ItemActionButtonNameLabel.gameObject.activeSelf);
        Assert.True(screen.CollectionHeroes[1].ItemActionButtonPriceLabel.gameObject.activeSelf);
        Assert.Equal(cost.ToString(), screen.CollectionHeroes[1].ItemActionButtonPriceLabel.text);

        host.Command("press HeroSlot2Button");
        CollectionViewPopup popup = Singleton.GuiManager.CollectionViewPopup.GetComponent<CollectionViewPopup>();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(hero.collectibleName, popup.ItemName.text);
        Assert.Equal(cost.ToString(), popup.ButtonBuyPriceLabel.text);
        Assert.False(popup.ButtonBuyPriceLabel.transform.parent.GetComponent<Button>().interactable);
        host.Command("press ButtonPurchase");
        Assert.False(profile.IsItemAlreadyInPlayersCollection(hero.collectibleId, "characters"));
        // A zero balance means the refused craft had nothing to spend, so it also left the balance
        // untouched.
        Assert.Equal(0, profile.GetMatsCurrencyCount());

        host.Command("press ButtonClose");
        host.Wait(0.5f);
        // From zero this leaves cost + 20 mats. For a cost of 100 the balance is 120, and the
        // purchase leaves 20.
        Singleton.DataManager.ProfileManager.Writer.ChangeMoney(0, cost + 20);
        host.Command("press HeroSlot2Button");
        Assert.True(popup.ButtonBuyPriceLabel.transform.parent.GetComponent<Button>().interactable);
        host.Command("press ButtonPurchase");
        Assert.True(profile.IsItemAlreadyInPlayersCollection(hero.collectibleId, "characters"));
        Assert.Equal(20, profile.GetMatsCurrencyCount());
        Assert.True(screen.CollectionHeroes[1].ItemActionButtonNameLabel.gameObject.activeSelf);
        // Once the hero is owned, the popup hides the whole buy button rather than just disabling
        // it.
        Assert.False(popup.ButtonBuyPriceLabel.transform.parent.gameObject.activeSelf);

        host.Command("press ButtonClose");
        host.Wait(0.5f);
        host.Command("press ArenaTabButton");
        Assert.Equal(config.GetItemListFromCategoryByName("maps").Count, screen.CollectionMaps.Count(slot => slot.gameObject.activeSelf));
        // The slot itself stays active but its tab is hidden, so activeInHierarchy is checked and
        // not activeSelf.
        Assert.False(screen.CollectionHeroes[0].gameObject.activeInHierarchy);
    }
}
