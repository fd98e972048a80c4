using System.Linq;
using UnityEngine;
using Xunit;

// Each weapon family in a quick match: the fighters get their weapons from the config (the hero picked) or as a
// pickup gives them (Character.AttachWeapon); a contact as the engine reports it hits the other fighter.
public class WeaponTests
{
    // Heroes and maps by their place in the carousels (0 is "random"): the config's weapon of each hero.
    private const int REY = 1, TILDA = 2, BRISA = 4, VESNA = 5, ILKA = 7, ZORAN = 8;

    [Fact]
    public void MeleeAndChainWeaponsKillTheOtherFighterOnContact()
    {
        GameHost host = QuickMatch(BRISA, VESNA);
        Character player = Fighter("Player1"), enemy = Fighter("EnemyAI1_red");
        Assert.IsType<PikeWeapon>(player.AttachedWeapon.GetComponent<BaseWeaponControl>());
        Assert.IsType<BaseChainWeapon>(enemy.AttachedWeapon.GetComponent<BaseWeaponControl>());

        // The pike swings into the enemy: killed and pushed; the player scores.
        Vector2 before = enemy.GetComponent<Rigidbody2D>().velocity;
        host.Command("contact Pike(Clone) EnemyAI1_red");
        Assert.True(enemy.IsPlayerDefeated());
        Assert.NotEqual(before, enemy.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(1, Singleton.GameManager.CurrentObjective.Player1Score);

        // Next round: the player flies through a weapon pickup and holds that weapon; then the end of the
        // enemy's chain (not the weapon itself) hits the player.
        player = NextRound(host, player);
        SpawnPoint spot = Object.FindObjectsOfType<SpawnPoint>().First(p => p.itemType == ItemManager.GettableItemType.ITEM_WEAPON && !p.IsFree());
        string pickup = spot.transform.GetChild(0).name;
        host.Command("contact Player1 " + spot.name);
        Assert.True(spot.IsFree());
        Assert.Equal(pickup.Substring(pickup.LastIndexOf('/') + 1) + "(Clone)", player.AttachedWeapon.name);
        Assert.Equal(LayerMask.NameToLayer("Player1Weapon"), player.AttachedWeapon.layer);
        host.Command("contact ChainEnd Player1");
        Assert.True(player.IsPlayerDefeated());
        Assert.Equal(1, Singleton.GameManager.CurrentObjective.Player2Score);
    }

    [Fact]
    public void TimerShootersFireOnTheirClockAndTheirShotsKill()
    {
        GameHost host = QuickMatch(TILDA, ILKA);
        Character player = Fighter("Player1"), enemy = Fighter("EnemyAI1_red");

        // The pistol fires on its own timer, along the player's facing (right).
        Assert.True(host.Until(() => GameObject.Find("PISTOL_BULLET(Clone)") != null, 5f));
        Assert.True(GameObject.Find("PISTOL_BULLET(Clone)").GetComponent<Rigidbody2D>().velocity.x > 0f);
        host.Command("contact PISTOL_BULLET(Clone) EnemyAI1_red");
        Assert.True(enemy.IsPlayerDefeated());
        Assert.Null(GameObject.Find("PISTOL_BULLET(Clone)"));

        // The enemy's bow: the arrow's blast area takes in the player, then the arrow strikes and bursts.
        player = NextRound(host, player);
        Assert.True(host.Until(() => GameObject.Find("EXPLODING_ARROW(Clone)") != null, 5f));
        Assert.True(GameObject.Find("EXPLODING_ARROW(Clone)").GetComponent<Rigidbody2D>().velocity.x < 0f);
        host.Command("contact Blast Player1");
        Assert.False(player.IsPlayerDefeated());
        host.Command("contact EXPLODING_ARROW(Clone) Player1");
        Assert.True(player.IsPlayerDefeated());
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), player.GetComponentInChildren<SpriteRenderer>().color);
    }

    [Fact]
    public void CycleShootersFireInTheirStatesTheLaserAndUziKillTheMinigunDoesNot()
    {
        GameHost host = QuickMatch(ZORAN, REY);
        Character player = Fighter("Player1"), enemy = Fighter("EnemyAI1_red");
        Give(enemy, ItemManager.Weapon.MINIGUN);

        // The minigun spins up, then fires: each bullet leaves turned by its own spread off the gun's aim and
        // flies the way it points; its bullets hit the player, who lives on.
        BaseRangedWeapon minigun = enemy.AttachedWeapon.GetComponent<BaseRangedWeapon>();
        float spread = 0f;
        for (int shot = 0; shot < 3; shot++)
        {
            Assert.True(host.Until(() => GameObject.Find("MINIGUN_BULLET(Clone)") != null, 4f));
            GameObject bullet = GameObject.Find("MINIGUN_BULLET(Clone)");
            Vector2 flight = bullet.GetComponent<Rigidbody2D>().velocity;
            spread = Mathf.Max(spread, Vector2.Angle(flight, minigun.GetShootDirection()));
            Assert.True(Mathf.Abs(Vector2.Dot(flight.normalized, bullet.transform.right)) > 0.9999f);
            host.Command("contact MINIGUN_BULLET(Clone) Player1");
            Assert.True(bullet == null);
            Assert.False(player.IsPlayerDefeated());
        }
        Assert.True(spread >= 1f);

        // The laser charges, then its ray (a trigger growing on the gun) burns through the enemy.
        Assert.True(host.Until(() => GameObject.Find("LASER_RAY(Clone)") != null, 4f));
        Assert.Same(player.AttachedWeapon.transform, GameObject.Find("LASER_RAY(Clone)").transform.parent);
        host.Command("contact LASER_RAY(Clone) EnemyAI1_red");
        Assert.True(enemy.IsPlayerDefeated());

        // Next round the enemy holds an Uzi: one of its burst kills the player.
        player = NextRound(host, player);
        Give(Fighter("EnemyAI1_red"), ItemManager.Weapon.UZI);
        Assert.True(host.Until(() => GameObject.Find("UZI_BULLET(Clone)") != null, 4f));
        host.Command("contact UZI_BULLET(Clone) Player1");
        Assert.True(player.IsPlayerDefeated());
        Assert.Equal(1, Singleton.GameManager.CurrentObjective.Player2Score);
    }

    [Fact]
    public void BatarangBouncesOffAWallAndKillsTheIgniFireBurns()
    {
        GameHost host = QuickMatch(REY, REY);
        Character player = Fighter("Player1"), enemy = Fighter("EnemyAI1_red");
        Give(player, ItemManager.Weapon.BATARANG_LAUNCHER);

        // A volley of batarangs; the first one bounces back off the wall, then strikes the enemy.
        Assert.True(host.Until(() => GameObject.Find("BATARANG(Clone)") != null, 4f));
        Rigidbody2D batarang = GameObject.Find("BATARANG(Clone)").GetComponent<Rigidbody2D>();
        host.Wait(0.1f);
        Assert.True(batarang.velocity.x > 0f);
        host.Command("contact BATARANG(Clone) RightWall");
        Assert.True(batarang.velocity.x < 0f);
        Assert.False(enemy.IsPlayerDefeated());
        host.Command("contact BATARANG(Clone) EnemyAI1_red");
        Assert.True(enemy.IsPlayerDefeated());

        // Next round the enemy casts the igni sign: after its delay the fire's particles reach the player.
        player = NextRound(host, player);
        Give(Fighter("EnemyAI1_red"), ItemManager.Weapon.IGNI_SPAWN);
        Assert.True(host.Until(() => GameObject.Find("IGNI_FIRE(Clone)") != null, 5f));
        host.Command("contact IGNI_FIRE(Clone) Player1");
        Assert.True(player.IsPlayerDefeated());
    }

    [Fact]
    public void BoostersTakeEffectAndEndShieldStopsAHitReversedSteeringSwapsTheSidesADefeatedOwnerHitsNothing()
    {
        GameHost host = QuickMatch(REY, BRISA);
        Character player = Fighter("Player1"), enemy = Fighter("EnemyAI1_red");
        CharacterInputControl steering = player.GetComponent<CharacterInputControl>();
        Give(player, ItemManager.Weapon.NUNCHAKU);
        HingeJoint2D spin = player.AttachedWeapon.GetComponent<NunchakuMovement>().rotatingPart;
        Boost(player, ItemManager.Booster.SHIELD);
        Boost(player, ItemManager.Booster.SPEED_UP);
        Boost(player, ItemManager.Booster.INVERT_STEER);

        // Shielded, the pike's hit does nothing; the drag is lower; left flies right (the nunchaku spins
        // clockwise on the turn) and right flies left.
        host.Command("contact Pike(Clone) Player1");
        Assert.False(player.IsPlayerDefeated());
        Assert.True(player.GetComponent<Rigidbody2D>().drag < 1f);
        host.Command("hold Player1MoveLeft");
        Assert.Equal(CharacterInputControl.CharacterMovementType.MOVE_RIGHT, steering.CurrentCharacterMove);
        Assert.True(host.Until(() => spin.useMotor && spin.motor.motorSpeed < 0f, 0.5f));
        host.Command("release Player1MoveLeft");
        host.Command("hold Player1MoveRight");
        Assert.Equal(CharacterInputControl.CharacterMovementType.MOVE_LEFT, steering.CurrentCharacterMove);
        host.Command("release Player1MoveRight");

        // After their time the boosters are gone and all is as before, the speed-up's effect gone with it.
        Assert.True(host.Until(() => player.GetComponentsInChildren<BaseBoosterEffect>().Length == 0, 6f));
        Assert.False(player.shieldEnable);
        Assert.Equal(1f, player.GetComponent<Rigidbody2D>().drag);
        host.Command("hold Player1MoveLeft");
        Assert.Equal(CharacterInputControl.CharacterMovementType.MOVE_LEFT, steering.CurrentCharacterMove);
        host.Command("release Player1MoveLeft");
        Assert.Null(player.transform.Find("PLAYERSPEEDUP(Clone)"));

        // The enemy's deadly touch kills the player at a touch; the defeated player's nunchaku then hits nothing.
        Boost(enemy, ItemManager.Booster.DEADLY_TOUCH);
        host.Command("contact DeadlyTouchBooster(Clone) Player1");
        Assert.True(player.IsPlayerDefeated());
        host.Command("contact ChainEnd EnemyAI1_red");
        Assert.False(enemy.IsPlayerDefeated());
    }

    [Fact]
    public void ABoosterPickupForTheEnemyFliesToItAndStartsOnArrival()
    {
        GameHost host = QuickMatch(REY, BRISA);
        Rigidbody2D enemy = Fighter("EnemyAI1_red").GetComponent<Rigidbody2D>();
        float drag = enemy.drag;
        SpawnPoint spot = Object.FindObjectsOfType<SpawnPoint>().First(p => p.itemType == ItemManager.GettableItemType.ITEM_BOOSTER);
        for (int draw = 0; draw < 100 && (spot.IsFree() || spot.transform.GetChild(0).name != "Pickup SlowDownBooster"); draw++)
        {
            spot.SpawnBooster();
            host.Frame();
        }

        // The slow-down leaves the spot as a trail; the enemy slows only when it arrives.
        host.Command("contact Player1 " + spot.name);
        Assert.True(spot.IsFree());
        Assert.NotNull(Object.FindObjectOfType<FollowingBoosterParticleControl>());
        Assert.Equal(drag, enemy.drag);
        Assert.True(host.Until(() => enemy.drag > drag, 10f));
        Assert.Equal(Fighter("Player1").GetComponent<Rigidbody2D>().drag, drag);
    }

    // A booster as a pickup starts it: loaded by its name under the fighter, started on it (SpawnPoint).
    internal static void Boost(Character fighter, ItemManager.Booster type)
    {
        GameObject booster = Object.Instantiate(Resources.Load("Prefabs/Boosters/" + Singleton.ItemManager.GetBoosterName(type))) as GameObject;
        booster.transform.parent = fighter.transform;
        booster.transform.localPosition = Vector3.zero;
        booster.GetComponent<BaseBoosterEffect>().SetAffectedPlayerAndStartBooster(fighter);
    }

    // The weapon a pickup gives: loaded by its name, on the holder's weapon layer, attached (SpawnPoint).
    internal static void Give(Character fighter, ItemManager.Weapon type)
    {
        GameObject weapon = Object.Instantiate(Resources.Load("Prefabs/Weapons/" + Singleton.ItemManager.GetWeaponName(type))) as GameObject;
        Usefull.LayerUtils.SetLayerRecursively(weapon, LayerMask.NameToLayer(LayerMask.LayerToName(fighter.gameObject.layer) + "Weapon"));
        fighter.AttachWeapon(weapon);
    }

    // A quick match from the main menu with the heroes and the map at those carousel places.
    internal static GameHost QuickMatch(int hero1, int hero2, int map = 1)
    {
        GameHost host = GameRun.Menu();
        Singleton.DataManager.ProfileManager.Writer.DebugUnlockAllItems();
        host.Command("press PlayButton");
        host.Wait(1f);
        host.Command("press ClassicSelectButton");
        host.Wait(1f);
        Press(host, "Player1NextButton", hero1);
        Press(host, "Player2NextButton", hero2);
        Press(host, "MapNextButton", map);
        host.Command("press FightButton");
        NextRound(host, null);
        return host;
    }

    private static void Press(GameHost host, string button, int times)
    {
        for (int i = 0; i < times; i++)
        {
            host.Command("press " + button);
            host.Wait(0.2f);
        }
    }

    internal static Character Fighter(string name)
    {
        GameObject go = GameObject.Find(name);
        return go != null ? go.GetComponent<Character>() : null;
    }

    // Waits for the next round's fighters (the map reloads after the slow motion) with their weapons, and
    // for its warm-up to count down; the new player 1.
    internal static Character NextRound(GameHost host, Character player)
    {
        host.NextRound(() => Fighter("Player1") != player && GameRun.Armed("Player1") && GameRun.Armed("EnemyAI1_red"));
        return Fighter("Player1");
    }
}
