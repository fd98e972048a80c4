/*
 * Tests the shop's two ways of gaining likes, store purchases and rewarded videos. A purchase goes
 * through the store stub, the game server's receipt check and the profile, and shows up in the
 * flying-likes effect and the counter's count-up. Server answers are replaced through
 * WebServers.Register and the ad result through Advertisement's stub fields. Prices reads the
 * price labels of the visible cards, and the shop is taken as loaded once three are shown. Likes
 * and Shown come from GameRun.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityStub;
using Xunit;
using static GameRun;

public class ShopTests
{
    private static string[] Prices()
    {
        // Only cards whose price label is active are counted, so a card without a price shown is
        // left out.
        return Object.FindObjectsOfType<PurchaseAvatarControl>().Where(card => card.PurchasePrice.gameObject.activeSelf).Select(card => card.PurchasePrice.text).ToArray();
    }

    [Fact]
    public void UnpaidPurchaseIsRefusedAndRewardedVideoAddsTheLikes()
    {
        GameHost host = GameRun.Fresh();
        int likes = Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount();

        host.Command("press ShopButton");
        host.Wait(2f);
        // In a fresh run the purchase is not approved by the store stub and fails: the likes stay
        // the same and an error text appears.
        host.Command("press BuyButton");
        host.Wait(1f);
        Assert.Equal(likes, Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount());
        Assert.Contains(Object.FindObjectsOfType<Text>(), text => text.text == "PURCHASE ERROR");

        // PrevButton moves to the page holding the ad button.
        host.Command("press PrevButton");
        host.Command("press AdButton");
        host.Wait(2f);
        Assert.Equal(likes + Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft(), Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount());
    }

    // The new player is registered with the server, a purchase the store takes is verified and
    // credited with the flying likes and the counter's count-up; the next start shows the counters
    // from the profile and the registered player's shop open.
    [Fact]
    public void APaidPurchaseIsCreditedAfterTheServerVerifiesItsReceipt()
    {
        GameHost host = GameRun.Menu();
        // The menu run has already registered the player with the server, which gives a
        // credentials id with the "player-" prefix.
        Assert.True(Singleton.DataManager.ProfileManager.Viewer.IsVerifiedUser());
        Assert.StartsWith("player-", Singleton.DataManager.ProfileManager.Viewer.GetCredentialsID());
        // The second shop item's purchased field holds the likes that pack grants. The profile
        // starts at 0 likes, so after the purchase Likes() must equal it.
        int pack = int.Parse(Singleton.DataManager.ConfigManager.Viewer.GetShopList()[1].purchased);

        host.Command("press ShopButton");
        Assert.True(host.Until(() => Prices().Length == 3, 3f));
        Assert.All(Prices(), price => Assert.Equal("0.99 USD", price));
        StubStore.ApproveNextPurchase();
        host.Command("press BuyButton");
        // The popup title reads PURCHASING while the receipt is being checked, right after the
        // press.
        Assert.Equal("PURCHASING", Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().PopupTitle.text);
        Assert.True(host.Until(() => Likes() == pack, 3f));
        Assert.NotNull(Object.FindObjectOfType<CollectCurrencyControl>());
        Assert.True(host.Until(() => !Singleton.GuiManager.InfoPopup.gameObject.activeSelf, 1f));

        Text counter = Object.FindObjectOfType<PlayerLikesControl>().LikesCountLabel;
        HashSet<string> shown = new HashSet<string>();
        // HashSet.Add records each new label text while polling and returns false on a repeat. The
        // wait ends the first time the pack's count shows, and every value seen on the way is kept
        // for the next check.
        Assert.True(host.Until(() => shown.Add(counter.text) && counter.text == pack.ToString(), 4f));
        // A value that is neither 0 nor the final count proves the counter counted up instead of
        // jumping.
        Assert.Contains(shown, value => value != "0" && value != pack.ToString());
        Assert.Null(Object.FindObjectOfType<CollectCurrencyControl>());

        // Leaves the likes at the pack's count and sets the other counter, so both labels can be
        // checked after the restart.
        Singleton.DataManager.ProfileManager.Writer.ChangeMoney(0, 40);
        host.Wait(0.1f);
        host = GameRun.Again();
        Assert.Equal(pack.ToString(), Object.FindObjectOfType<PlayerLikesControl>().LikesCountLabel.text);
        Assert.Equal("40", Object.FindObjectOfType<PlayerSubsControl>().SubsCountLabel.text);
        host.Command("press ShopButton");
        Assert.True(host.Until(() => Prices().Length == 3, 3f));
        Assert.All(Prices(), price => Assert.Equal("0.99 USD", price));
    }

    // While the server has not registered the player the store is closed: no price and no
    // purchase; once open, a receipt the server refuses adds nothing.
    [Fact]
    public void TheShopIsClosedBeforeTheStoreIsReadyAndARefusedReceiptAddsNothing()
    {
        GameHost host = GameRun.Boot(true);
        // Every game-server request now gets a 503 maintenance answer, registered before the menu
        // is reached so the player can't register.
        WebServers.Register(UnityStub.Servers.GameServer.Host, request => new WebResponse { Status = 503, Text = "{\"status\":\"error\",\"data\":\"maintenance\"}" });
        host.UntilMenu();
        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(DataManager.ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE);

        host.Command("press ShopButton");
        Assert.True(host.Until(() => Prices().Length == 3, 3f));
        // Without registration every card shows UNAVAILABLE in place of a price.
        Assert.All(Prices(), price => Assert.Equal("UNAVAILABLE", price));
        StubStore.ApproveNextPurchase();
        host.Command("press BuyButton");
        host.Wait(0.5f);
        Assert.Equal("PURCHASE ERROR", Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().PopupTitle.text);
        Assert.Equal("SHOP UNAVAILABLE", Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().PopupMessage.text);
        Assert.Equal(0, Likes());
        // The player is still unregistered after the refused attempt.
        Assert.False(Singleton.DataManager.ProfileManager.Viewer.IsVerifiedUser());

        host = GameRun.Again();
        // After the restart every server answer is the text false. The prices now show, but the
        // receipt check answers false and the purchase pays nothing.
        WebServers.Register(UnityStub.Servers.GameServer.Host, request => new WebResponse { Text = "false" });
        host.Command("press ShopButton");
        Assert.True(host.Until(() => Prices().Length == 3 && Prices().All(price => price == "0.99 USD"), 3f));
        StubStore.ApproveNextPurchase();
        host.Command("press BuyButton");
        Assert.True(host.Until(() => Shown("PURCHASE ERROR"), 2f));
        Assert.Equal("Invalid Receipt", Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().PopupMessage.text);
        // An extra second makes sure no credit arrives late.
        host.Wait(1f);
        Assert.Equal(0, Likes());
    }

    // A rewarded video pays only when watched to the end, in the shop and in the lottery's
    // not-enough-likes popup; with no video the shop says so.
    [Fact]
    public void ARewardedVideoPaysOnlyWhenFinished()
    {
        GameHost host = GameRun.Menu();
        int bonus = Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft();

        host.Command("press ShopButton");
        host.Wait(1f);
        host.Command("press PrevButton");
        host.Wait(0.5f);
        // A skipped video pays nothing.
        Advertisement.StubResult = ShowResult.Skipped;
        host.Command("press AdButton");
        host.Wait(1.5f);
        Assert.Equal(0, Likes());
        // With no video ready, the shop says so at once and pays nothing.
        Advertisement.StubReady = false;
        host.Command("press AdButton");
        Assert.Equal("NO VIDEO ADS!", Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().PopupTitle.text);
        Assert.Equal(0, Likes());

        Advertisement.StubReady = true;
        Advertisement.StubResult = ShowResult.Finished;
        // Sets the free-spin timestamp to now in milliseconds, so the drag below is not a free
        // spin. With no likes it opens the not-enough-likes popup.
        Singleton.DataManager.ProfileManager.Writer.SetFreeSpinTimestamp((long)System.TimeSpan.FromTicks(System.DateTime.Now.Ticks).TotalMilliseconds);
        host.Command("press ReturnButton");
        host.Wait(1.5f);
        host.Command("press LotteryButton");
        host.Wait(1.5f);
        host.Command("drag LotteryScrollBar -600");
        BasePopup popup = Singleton.GuiManager.NotEnoughLikesPopup;
        Assert.True(host.Until(() => popup.gameObject.activeSelf, 1f));
        host.Wait(0.5f);
        host.Command("press ButtonAD");
        // A finished video from the popup pays the bonus once, and the popup stays open.
        Assert.True(host.Until(() => Likes() == bonus, 1f));
        Assert.True(popup.gameObject.activeSelf);
        Advertisement.StubResult = ShowResult.Failed;
        // A failed video closes the popup and pays nothing, so the likes stay at one bonus.
        host.Command("press ButtonAD");
        Assert.True(host.Until(() => !popup.gameObject.activeSelf, 1f));
        Assert.Equal(bonus, Likes());
    }
}
