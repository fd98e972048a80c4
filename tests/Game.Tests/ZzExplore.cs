using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzExplore
{
    private readonly ITestOutputHelper o;
    public ZzExplore(ITestOutputHelper o) { this.o = o; }
    void Dump(Transform t, string ind)
    {
        o.WriteLine(ind + t.name + " [" + LayerMask.LayerToName(t.gameObject.layer) + "] active=" + t.gameObject.activeInHierarchy + " pos=" + t.position + " : " + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name)));
        for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), ind + "  ");
    }
    [Fact]
    public void Explore()
    {
        GameHost host = GameRun.Menu();
        Singleton.DataManager.ProfileManager.Writer.DebugUnlockAllItems();
        host.Command("press PlayButton");
        host.Wait(1f);
        host.Command("press ClassicSelectButton");
        host.Wait(1.5f);
        host.Command("press Player1NextButton");
        host.Wait(0.5f);
        host.Command("press Player2NextButton");
        host.Wait(0.5f);
        host.Command("press Player2NextButton");
        host.Wait(0.5f);
        host.Command("press MapNextButton");
        host.Wait(0.5f);
        host.Command("press FightButton");
        Assert.True(host.Until(() => GameObject.Find("Player1") != null, 6f));
        host.Wait(3f);
        foreach (Character c in UnityEngine.Object.FindObjectsOfType<Character>()) o.WriteLine("CHAR " + c.name + " " + c.CharacterId + " " + c.AttachedWeapon);
        o.WriteLine(string.Join(",", UnityStub.Engine.LoadedScenes));
        foreach (GameObject go in new GameObject[0])
        {
            if (go.name.Contains("Canvas") || go.name == "particleContainer") { o.WriteLine("ROOT " + go.name); continue; }
            Dump(go.transform, "");
        }
        foreach (var e in UnityStub.Engine.LoggedExceptions) o.WriteLine("EXC " + e);
    }
}
