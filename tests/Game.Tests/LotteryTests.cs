using System.Linq;
using Xunit;

public class LotteryTests
{
    private static int OwnedItems()
    {
        DataManager.ConfigDataManager.ConfigDataViewer config = Singleton.DataManager.ConfigManager.Viewer;
        return new[] { "characters", "maps" }.Sum(category => config.GetItemListFromCategoryByName(category)
            .Count(item => Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(item.collectibleId, category)));
    }

    [Fact]
    public void AFlingSpinsTheReelAndTheDrawnItemJoinsTheCollection()
    {
        GameHost host = GameRun.Fresh(8f);
        int owned = OwnedItems();
        int mats = Singleton.DataManager.ProfileManager.Viewer.GetMatsCurrencyCount();

        host.Command("press LotteryButton");
        host.Wait(2f);
        host.Command("drag LotteryScrollBar -600");
        host.Wait(8f);

        Assert.True(Singleton.GuiManager.CollectionViewPopup.gameObject.activeSelf);
        Assert.True(OwnedItems() == owned + 1 || Singleton.DataManager.ProfileManager.Viewer.GetMatsCurrencyCount() > mats);
    }
}
