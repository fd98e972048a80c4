using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    [Fact]
    public void UnpaidPurchaseIsRefusedAndRewardedVideoAddsTheLikes()
    {
        GameHost host = GameRun.Fresh(8f);
        int likes = Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount();

        host.Command("press ShopButton");
        host.Wait(2f);
        host.Command("press BuyButton");
        host.Wait(1f);
        Assert.Equal(likes, Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount());
        Assert.Contains(Object.FindObjectsOfType<Text>(), text => text.text == "PURCHASE ERROR");

        host.Command("press PrevButton");
        host.Command("press AdButton");
        host.Wait(2f);
        Assert.Equal(likes + Singleton.DataManager.ConfigManager.Viewer.GetVideoAdBonusSoft(), Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount());
    }
}
