using UnityEngine;
using Xunit;

// The hazards of the maps that hold them, in a quick match: contacts as the engine reports them.
public class HazardTests
{
    private const int REY = 1, FOUNDRY = 3, SKYPORT = 4;

    [Fact]
    public void TheFireVentCyclesItsBurstThrowsTheLidAndBurnsTheSawKills()
    {
        GameHost host = WeaponTests.QuickMatch(REY, REY, FOUNDRY);
        Character player = WeaponTests.Fighter("Player1"), enemy = WeaponTests.Fighter("EnemyAI1_red");
        Rigidbody2D lid = Object.FindObjectOfType<FlameThrower>().CapGameObject.GetComponent<Rigidbody2D>();

        // After its idle time and its rattle the vent bursts: the big fire plays and the lid flies off; the
        // fire plays out and is removed. The enemy flies into the saw.
        Assert.True(host.Until(() => GameObject.Find("FLAME_THROWER_FULL(Clone)") != null, 8f));
        Assert.True(host.Until(() => lid.velocity.y > 0f, 1f));
        Assert.True(host.Until(() => GameObject.Find("FLAME_THROWER_FULL(Clone)") == null, 3f));
        host.Command("contact EnemyAI1_red Saw");
        Assert.True(enemy.IsPlayerDefeated());

        // Next round the vent's fire reaches the player with its particles: burned and killed.
        player = WeaponTests.NextRound(host, player);
        Assert.True(host.Until(() => GameObject.Find("FLAME_THROWER_FULL(Clone)") != null, 8f));
        host.Command("contact Flame_colider Player1");
        Assert.True(player.IsPlayerDefeated());
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), player.GetComponentInChildren<SpriteRenderer>().color);
    }

    [Fact]
    public void TheTrainDrivesThroughKillsAndComesBack()
    {
        GameHost host = WeaponTests.QuickMatch(REY, REY, SKYPORT);
        Character player = WeaponTests.Fighter("Player1");
        Transform train = GameObject.Find("Train").transform, cargo = GameObject.Find("CargoCar").transform;
        float start = train.position.x;

        // After its delay the train crosses the deck (the cargo car high above it too), jumps back to its start
        // at the far side and waits for its next pass.
        Assert.True(host.Until(() => train.position.x > start + 10f, 4f));
        Assert.True(cargo.position.x > start);
        Assert.True(host.Until(() => train.position.x == start, 3f));
        host.Wait(0.5f);
        Assert.Equal(start, train.position.x);

        // The next pass kills the player it meets.
        Assert.True(host.Until(() => train.position.x > start + 10f, 4f));
        host.Command("contact Train Player1");
        Assert.True(player.IsPlayerDefeated());
    }
}
