/*
 * Checks the start sequence: the singleton's services are valid, and the config counts match the
 * bundled config.xml. The profile is written to disk in a form that doesn't parse as XML, its
 * likes survive a restart, and they are still back after the file is overwritten with junk. A
 * second test starts on a non-Android platform and still reaches a menu whose settings popup
 * opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartInitialisesTheServicesAndKeepsTheEncryptedProfileAcrossStarts()
    {
        GameHost host = GameRun.Fresh();

        Assert.True(Singleton.IsValid);
        DataManager.ConfigDataManager.ConfigDataViewer config = Singleton.DataManager.ConfigManager.Viewer;
        XDocument xml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources/XML/Config/config.xml"));
        // Counts the entries of the characters category straight from the XML, independent of the
        // config loader.
        int characters = xml.Descendants("collectionsCategory").First(c => (string)c.Attribute("categoryName") == "characters").Elements().Count();
        Assert.Equal(characters, config.GetItemListFromCategoryByName("characters").Count);
        int categories = config.GetMissionCategoryList().Count;
        // Missions are summed over every category index from 0 to GetMissionCategoryList().Count -
        // 1.
        Assert.Equal(xml.Descendants("missionCategory").Elements("mission").Count(),
            Enumerable.Range(0, categories).Sum(i => config.GetMissionListByCategoryNumber(i).Count));

        string profile = Path.Combine(GameRun.DataPath, "Profile/profileData.ecr");
        Assert.True(File.Exists(profile));
        Assert.ThrowsAny<XmlException>(() => XDocument.Parse(File.ReadAllText(profile)));

        int likes = Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount() + 250;
        Singleton.ShopManager.AddCurrency(ShopManager.CurrencyType.CURRENCY_LIKES, 250);
        // The short wait gives the profile time to be saved before the restart.
        host.Wait(0.1f);
        GameRun.Again();
        Assert.Equal(likes, Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount());

        // Overwriting the profile with text must not lose the likes at the next start.
        File.WriteAllText(profile, "damaged");
        GameRun.Again();
        Assert.Equal(likes, Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount());
    }

    // Off Android, where Java can't be reached, the start still ends in the menu with the shared popups.
    [Fact]
    public void StartOffAndroidFindsTheSharedPopups()
    {
        GameHost host = GameRun.Boot(true);
        // The platform is switched before the menu is reached, so the whole start runs as
        // LinuxPlayer.
        UnityEngine.Application.StubPlatform = UnityEngine.RuntimePlatform.LinuxPlayer;
        host.UntilMenu();

        host.Command("press SettingButton");
        Assert.True(GameRun.Shown(Singleton.GuiManager.SettingsPopup));
    }
}
