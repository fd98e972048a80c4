using UnityEngine;
using Xunit;

// The hazards of the maps that hold them, in a quick match: contacts as the engine reports them.
public class HazardTests
{
    private const int REY = 1, HARBOUR = 2, FOUNDRY = 3, SKYPORT = 4;

    [Fact]
    public void TheFireVentCyclesItsBurstThrowsTheLidAndBurnsTheSawKills()
    {
        GameHost host = WeaponTests.QuickMatch(REY, REY, FOUNDRY);
        Character player = WeaponTests.Fighter("Player1"), enemy = WeaponTests.Fighter("EnemyAI1_red");
        Rigidbody2D lid = Object.FindObjectOfType<FlameThrower>().CapGameObject.GetComponent<Rigidbody2D>();

        // After its idle time and its rattle the vent bursts: the big fire plays and the lid flies off; the
        // fire plays out and is removed. The enemy, with a deadly touch, flies into the saw; its touch, the
        // owner down, then does the player no harm, and the saw still kills the player.
        Assert.True(host.Until(() => GameObject.Find("FLAME_THROWER_FULL(Clone)") != null, 8f));
        Assert.True(host.Until(() => lid.velocity.y > 0f, 1f));
        Assert.True(host.Until(() => GameObject.Find("FLAME_THROWER_FULL(Clone)") == null, 3f));
        WeaponTests.Boost(enemy, ItemManager.Booster.DEADLY_TOUCH);
        host.Command("contact EnemyAI1_red Saw");
        Assert.True(enemy.IsPlayerDefeated());
        host.Command("contact DeadlyTouchBooster(Clone) Player1");
        Assert.False(player.IsPlayerDefeated());
        host.Command("contact Player1 Saw");
        Assert.True(player.IsPlayerDefeated());

        // Next round the vent's fire reaches the player with its particles: burned and killed.
        player = WeaponTests.NextRound(host, player);
        Assert.True(host.Until(() => GameObject.Find("FLAME_THROWER_FULL(Clone)") != null, 8f));
        host.Command("contact FLAME_THROWER_FULL(Clone)/Flame_colider Player1");
        Assert.True(player.IsPlayerDefeated());
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), player.GetComponentInChildren<SpriteRenderer>().color);
    }

    [Fact]
    public void TheThreeHeadedVentFiresItsHeadsInTurnAndTheirFireBurns()
    {
        GameHost host = WeaponTests.QuickMatch(REY, REY, FOUNDRY);
        Character player = WeaponTests.Fighter("Player1");
        FlameThrower_3head vents = Object.FindObjectOfType<FlameThrower_3head>();
        ParticleSystem head1 = vents.head1.GetComponent<ParticleSystem>(), head2 = vents.head2.GetComponent<ParticleSystem>();
        ParticleSystem head3 = vents.head3.GetComponent<ParticleSystem>();

        // After its idle time and its rattle the heads fire one after another; the last one's fire burns the player.
        Assert.True(host.Until(() => head1.isPlaying, 12f));
        Assert.False(head2.isPlaying || head3.isPlaying);
        Assert.True(host.Until(() => head2.isPlaying, 2f));
        Assert.False(head3.isPlaying);
        Assert.True(host.Until(() => head3.isPlaying, 2f));
        host.Command("contact Head3/Flame_colider Player1");
        Assert.True(player.IsPlayerDefeated());
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), player.GetComponentInChildren<SpriteRenderer>().color);
    }

    [Fact]
    public void TheHarbourCranesCarryACrateAndBuildAChainAFighterCutsTheRopeTheGravityBallKills()
    {
        GameHost host = WeaponTests.QuickMatch(REY, REY, HARBOUR);
        Character player = WeaponTests.Fighter("Player1"), enemy = WeaponTests.Fighter("EnemyAI1_red");

        // The crane carries its crate along the jib to the path's end and back, turned round (PING_PONG).
        WaypointPathGenerator jib = GameObject.Find("CraneJib").GetComponent<WaypointPathGenerator>();
        Transform carried = jib.walker.transform;
        float end = jib.PointList[1].transform.position.x;
        Assert.Equal(jib.transform.position.x + 8f, end);
        Assert.True(host.Until(() => carried.position.x > end - 0.3f, 4f));
        bool flipped = carried.GetComponent<SpriteRenderer>().flipX;
        Assert.True(host.Until(() => carried.position.x < end - 1f, 1f));
        Assert.True(carried.position.x > end - 1.5f);
        Assert.NotEqual(flipped, carried.GetComponent<SpriteRenderer>().flipX);

        // A hook rides its loop of arcs round their one centre, 3.2 right of where the crane was placed, and on
        // from the last point back to the first.
        Transform hook = GameObject.Find("Hook").transform, loop = GameObject.Find("HookLoop").transform;
        Vector3 centre = loop.position + new Vector3(3.2f, 0f, 0f);
        bool atLast = false;
        for (float waited = 0f; !atLast || hook.position != loop.position; waited += GameHost.FRAME_TIME)
        {
            Assert.True(waited < 5f);
            host.Frame();
            Assert.InRange(Vector3.Distance(hook.position, centre), 3.15f, 3.25f);
            atLast |= hook.position == loop.position + new Vector3(3.2f, -3.2f, 0f);
        }

        // The chain built from its anchor: each link hinged on the one above (the first on the anchor).
        Chain2DGenerator chain = Object.FindObjectOfType<Chain2DGenerator>();
        Assert.Equal(6, chain.linksList.Count);
        Rigidbody2D above = chain.PointA.GetComponent<Rigidbody2D>();
        foreach (GameObject link in chain.linksList)
        {
            Assert.Same(above, link.GetComponent<HingeJoint2D>().connectedBody);
            above = link.GetComponent<Rigidbody2D>();
        }

        // The player flies into the crate's rope: the rope is cut away.
        host.Command("contact Player1 RopeLine");
        Assert.Null(GameObject.Find("Rope"));

        // The enemy takes a gravity ball: its line runs to the ball, and the ball kills the player.
        WeaponTests.Give(enemy, ItemManager.Weapon.GRAVITYBALL);
        host.Frame();
        GravityBallWeapon ball = enemy.AttachedWeapon.GetComponent<GravityBallWeapon>();
        Assert.Equal(ball.ChainWeaponEndObject.transform.localPosition, ball.GetComponent<LineRenderer>().GetPosition(1));
        host.Command("contact ChainEnd Player1");
        Assert.True(player.IsPlayerDefeated());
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
