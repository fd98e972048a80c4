using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class LotteryTests
{
    // A time in the profile's free-spin encoding (milliseconds since DateTime's year-1 origin).
    private static long Stamp(DateTime time)
    {
        return (long)TimeSpan.FromTicks(time.Ticks).TotalMilliseconds;
    }

    private static bool Shown(string name)
    {
        GameObject go = GameObject.Find(name);
        return go != null && go.activeInHierarchy;
    }

    // The name on the reel's card nearest the win frame.
    private static string CardUnderFrame()
    {
        float frame = GameObject.Find("WinFrame").transform.position.x;
        return UnityEngine.Object.FindObjectsOfType<LotteryItem>().OrderBy(card => Mathf.Abs(card.transform.position.x - frame)).First().itemName.GetComponent<Text>().text;
    }

    // A paid spin: the price is taken, the drawn item is held to claim, the reel stops on it and
    // the popup claims it into the collection (or pays the tier's mats if it was owned). A fling
    // while the reel spins is ignored: no second draw, no second price.
    [Fact]
    public void AFlingSpinsTheReelAndTheDrawnItemJoinsTheCollection()
    {
        GameHost host = GameRun.Menu();
        int price = Singleton.DataManager.ConfigManager.Viewer.GetLotterySoftPrice();
        Singleton.DataManager.ProfileManager.Writer.ChangeMoney(2 * price + 50, 0);
        Singleton.DataManager.ProfileManager.Writer.SetFreeSpinTimestamp(Stamp(DateTime.Now));

        host.Command("press LotteryButton");
        Assert.True(host.Until(() => Shown("CostValueText"), 3f));
        Assert.Equal(price.ToString(), GameObject.Find("CostValueText").GetComponent<Text>().text);
        host.Command("drag LotteryScrollBar -600");
        Assert.True(host.Until(() => !string.IsNullOrEmpty(Profile.GetItemToClaim()), 1f));
        Assert.Equal(price + 50, Profile.GetSoftCurrencyCount());
        ShopManager.CollectibleItemDescription drawn = Singleton.ShopManager.GetLotteryWinItem();
        bool owned = Profile.IsItemAlreadyInPlayersCollection(drawn.itemId, drawn.itemCategory);
        host.Command("drag LotteryScrollBar -600");
        Assert.Equal(price + 50, Profile.GetSoftCurrencyCount());

        CollectionViewPopup popup = Singleton.GuiManager.CollectionViewPopup.GetComponent<CollectionViewPopup>();
        Assert.True(host.Until(() => popup.gameObject.activeSelf, 15f));
        Assert.Equal(drawn.itemName, CardUnderFrame());
        Assert.Equal(drawn.itemName, popup.ItemName.text);
        Assert.True(Profile.IsItemAlreadyInPlayersCollection(drawn.itemId, drawn.itemCategory));
        Assert.Equal(owned ? drawn.matsToReclaim : 0, Profile.GetMatsCurrencyCount());
        Assert.Null(Singleton.ShopManager.GetLotteryWinItem());

        host.Command(owned ? "press ButtonClose" : "press ButtonAccept");
        Assert.True(host.Until(() => !popup.gameObject.activeSelf && Shown("SpinInfoControl"), 2f));
    }

    // A new player's spin is free even with the price at hand, stamped with the last 10:00; the
    // next is paid until a day has passed since that stamp. Too slow a fling does nothing.
    [Fact]
    public void TheFreeSpinComesOnceADayFromTen()
    {
        GameHost host = GameRun.Menu();
        int price = Singleton.DataManager.ConfigManager.Viewer.GetLotterySoftPrice();
        Singleton.DataManager.ProfileManager.Writer.ChangeMoney(price, 0);

        host.Command("press LotteryButton");
        Assert.True(host.Until(() => Shown("CostForFreeSpinContainer"), 3f));
        host.Command("drag LotteryScrollBar -600");
        Assert.True(host.Until(() => !string.IsNullOrEmpty(Profile.GetItemToClaim()), 1f));
        Assert.Equal(price, Profile.GetSoftCurrencyCount());
        DateTime stamp = new DateTime(TimeSpan.FromMilliseconds(Profile.GetFreeSpinTimestamp()).Ticks);
        Assert.Equal(new TimeSpan(10, 0, 0), stamp.TimeOfDay);
        Assert.InRange(DateTime.Now - stamp, TimeSpan.Zero, TimeSpan.FromDays(1));
        Assert.False(Profile.CanMakeFreeLotterySpin());

        Assert.True(host.Until(() => Singleton.GuiManager.CollectionViewPopup.gameObject.activeSelf, 15f));
        host.Command("press ButtonClose");
        Assert.True(host.Until(() => Shown("CostValueText"), 2f));
        Assert.False(Shown("CostForFreeSpinContainer"));

        host.Command("drag LotteryScrollBar -20");
        host.Wait(0.5f);
        Assert.True(Shown("SwipeErrorInfoControl"));
        Assert.True(string.IsNullOrEmpty(Profile.GetItemToClaim()));
        Assert.Equal(price, Profile.GetSoftCurrencyCount());

        Singleton.DataManager.ProfileManager.Writer.SetFreeSpinTimestamp(Stamp(DateTime.Now.AddDays(-1).AddMinutes(-1)));
        Assert.True(host.Until(() => Shown("CostForFreeSpinContainer"), 1f));
        Assert.False(Shown("CostValueText"));
    }

    // A drawn prize left unclaimed (the game closed mid-spin) is claimed by the main menu on the
    // next start; as the player owns it already, it is paid in the tier's mats.
    [Fact]
    public void AnUnclaimedDuplicateIsPaidInMatsByTheMainMenuOnTheNextStart()
    {
        GameHost host = GameRun.Menu();
        Singleton.DataManager.ProfileManager.Writer.DebugUnlockAllItems();

        host.Command("press LotteryButton");
        host.Wait(1.5f);
        host.Command("drag LotteryScrollBar -600");
        Assert.True(host.Until(() => !string.IsNullOrEmpty(Profile.GetItemToClaim()), 1f));
        ShopManager.CollectibleItemDescription drawn = Singleton.ShopManager.GetLotteryWinItem();
        host.Wait(0.1f);

        host = GameRun.Again();
        CollectionViewPopup popup = Singleton.GuiManager.CollectionViewPopup.GetComponent<CollectionViewPopup>();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(drawn.itemName, popup.ItemName.text);
        Assert.Equal("DUPLICATED ITEM OBTAINED!", popup.ItemDescription.text);
        Assert.Equal(drawn.matsToReclaim.ToString(), popup.DuplicateItemReward.GetChildByName("MatsValue").GetComponent<Text>().text);
        Assert.Equal(drawn.matsToReclaim, Profile.GetMatsCurrencyCount());
        Assert.Null(Singleton.ShopManager.GetLotteryWinItem());
    }

    // The game's draws come from UnityEngine.Random (through MathUtils.Random): on a fixed seed,
    // categories and tiers come out in the config's weights and every item can be drawn.
    [Fact]
    public void TheDrawFollowsTheCategoryAndTierWeights()
    {
        GameRun.Fresh();
        DataManager.ConfigDataManager.ConfigData config = Singleton.DataManager.ConfigManager.Data;
        const int draws = 4000;

        UnityEngine.Random.ResetStub();
        List<ShopManager.CollectibleItemDescription> drawn = Enumerable.Range(0, draws).Select(i => Singleton.ShopManager.GetRandomlyChosenItem()).ToList();

        Assert.All(drawn, item => Assert.NotNull(item.itemId));
        int categoryWeights = config.collectibleData.collections.collectionCategoryList.Sum(c => c.categorySelectChance);
        foreach (var category in config.collectibleData.collections.collectionCategoryList)
        {
            Assert.InRange(drawn.Count(item => item.itemCategory == category.name) / (double)draws, category.categorySelectChance / (double)categoryWeights - 0.03, category.categorySelectChance / (double)categoryWeights + 0.03);
            Assert.All(category.categoryItemsList, item => Assert.Contains(drawn, d => d.itemId == item.collectibleId));
        }
        int tierWeights = config.collectibleData.tiers.collectibleTiers.Sum(t => t.tierSelectChance);
        foreach (var tier in config.collectibleData.tiers.collectibleTiers)
        {
            Assert.InRange(drawn.Count(item => item.itemTier == tier.tier) / (double)draws, tier.tierSelectChance / (double)tierWeights - 0.02, tier.tierSelectChance / (double)tierWeights + 0.02);
        }

        // Arenas with no legendary one: a legendary arena drawn is drawn anew, so every draw still
        // gives an item to claim.
        config.collectibleData.collections.collectionCategoryList.Find(category => category.name == "maps").categoryItemsList.RemoveAll(item => item.collectibleTier == 2);
        Assert.All(Enumerable.Range(0, draws).Select(i => Singleton.ShopManager.GetRandomlyChosenItem()), item => Assert.NotNull(item.itemId));
    }
}
