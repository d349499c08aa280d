/*
 * Tests the game scripts end to end. Each test loads a small map through Level.Load, advances the
 * scene by set amounts of time, and checks the result through public members, events, drawn gizmos
 * and console output. Each test instance sends Console output to its own writer, so a log check
 * sees only its own test. Maps follow Level's layout, so with one row every cell sits at y 0.5 and
 * a character in column c sits at x c + 0.5.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One scene a process: the tests run one at a time, in one class.
public class JobTests
{
    readonly StringWriter log_ = new StringWriter();

    public JobTests() => Console.SetOut(log_);

    /// <summary>
    /// Returns the first component found, or null when none exist; tests use the null to check that
    /// something was removed.
    /// </summary>
    static T One<T>() where T : Object => Object.FindObjectsOfType<T>().FirstOrDefault();

    static void Load(string map, float seconds = 0)
    {
        Level.Load(map);
        Scene.Run(seconds);
    }

    /// <summary>
    /// Teleports the player, then runs one 0.02 s step, the stub's fixed frame length, so scripts
    /// react to the new place.
    /// </summary>
    static void MoveTo(float x, float y = 0.5f)
    {
        One<Player>().transform.position = new Vector3(x, y);
        Scene.Run(0.02f);
    }

    /// <summary>
    /// The sprites directly under the first ValueBar, which for a single enemy are its bar's
    /// background and fill.
    /// </summary>
    static SpriteRenderer[] Bar() =>
        Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.transform.parent == One<ValueBar>().transform).ToArray();

    /// <summary>
    /// The enemy at 4.5 sees the player at 0.5 four cells away, within viewDistance 6. The wall at
    /// (2.5, 1.5) on the top line blocks the second map's sight. In the third map the player is
    /// eight cells off.
    /// </summary>
    [Theory]
    [InlineData("P...E", true)]
    [InlineData("P.#.E\n.....", false)]
    [InlineData("P.......E", false)]
    public void IdleEnemySpotsOnlyAPlayerInViewAndSight(string map, bool spotted)
    {
        Load(map, 0.1f);
        Assert.Equal(spotted, One<BasicEnemyComp>().Velocity.magnitude > 0);
    }

    [Fact]
    public void PursuerGoesStraightAtSpeedElseAroundWallsAndStopsInsideCutoff()
    {
        // The player is at (0.5, 2.5), the enemy at (1.5, 0.5) and the wall at (2.5, 0.5); at
        // speed 2, half a second covers exactly 1 unit toward the player. The enemy must then go
        // over the wall to reach (4.5, 0.5), and it stops between 0.9 and its cutoff of 1 from the
        // player.
        Load("P....\n.....\n.E#..");
        var enemy = One<BasicEnemyComp>().transform;
        Scene.Run(0.5f);
        Assert.Equal(1f, (enemy.position - new Vector3(1.5f, 0.5f)).magnitude, 3);
        MoveTo(4.5f);
        Scene.Run(0.5f);
        Assert.True(enemy.position.x < 2f && enemy.position.y > 1.5f);
        Scene.Run(2f);
        Assert.InRange((enemy.position - new Vector3(4.5f, 0.5f)).magnitude, 0.9f, 1f);
    }

    [Fact]
    public void NavmeshLeadsAroundBlockedCellsAndRefreshesEveryFifthOfASecond()
    {
        // The wall at (1.5, 1.5) forces the path from (2.5, 1.5) down to y 0.5. After the player
        // moves to (2.5, 0.5), a check 0.1 s later still sends the enemy upward, while one at 0.2
        // s sends it right. Once the player is dead, moving it changes nothing.
        Load("P#.\n...");
        MoveTo(0.5f, 1.5f);
        var navmesh = One<EnemyNavmesh>();
        Assert.Equal(0.5f, navmesh.NextGo(new Vector3(2.5f, 1.5f)).y);
        MoveTo(2.5f);
        Scene.Run(0.08f);
        Assert.Equal(1.5f, navmesh.NextGo(Vector3.one * 0.5f).y);
        Scene.Run(0.1f);
        Assert.Equal(1.5f, navmesh.NextGo(Vector3.one * 0.5f).x);
        One<Player>().Hurt(100);
        MoveTo(0.5f, 1.5f);
        Scene.Run(0.4f);
        Assert.Equal(1.5f, navmesh.NextGo(Vector3.one * 0.5f).x);
    }

    [Theory]
    [InlineData(0.5f, 90, 1.5f)]
    [InlineData(5.5f, 100, 1.5f)]
    [InlineData(0.5f, 100, 0.1f)]
    public void MeleeAttackHurtsAfterItsDelayOnlyAPlayerStillInReach(float playerX, float health, float reach)
    {
        // The player stays at 0.5 inside reach 1.5, moves to 5.5 out of reach, or stays while
        // reach shrinks to 0.1. Only the first case loses the 10 damage. At 0.2 s the 0.3 s
        // preAttackDelay has not passed, and each case attacks exactly once.
        Load("PE....");
        Scene.Set(One<BasicEnemyComp>(), "attackDistance", reach);
        var attacks = 0;
        One<BasicEnemyComp>().OnAttack.AddListener(() => attacks++);
        Scene.Run(0.1f);
        MoveTo(playerX);
        Scene.Run(0.08f);
        Assert.Equal(100, One<Player>().Health);
        Scene.Run(0.6f);
        Assert.Equal((health, 1), (One<Player>().Health, attacks));
    }

    [Theory]
    [InlineData(1.5f, 95)]
    [InlineData(0.5f, 100)]
    public void ShotBulletHurtsAndSplatsOnThePlayerAndStopsThereOrAtTheWall(float playerY, float health)
    {
        // The bullet flies at 5 along +x, the shootForce. If the player stays on the shooter's
        // line at y 1.5, it loses the bullet's 5 damage and a sound plays. If it steps down to y
        // 0.5, the bullet runs on to the wall at 6.5; either way the bullet is gone by the end.
        Load("S...P.#\n.......", 0.34f);
        var bullet = One<EnemyBullet>();
        Assert.Equal(new Vector2(5, 0), bullet.GetComponent<Rigidbody2D>().velocity);
        MoveTo(4.5f, playerY);
        Scene.Run(1.1f);
        Assert.DoesNotContain(bullet, Object.FindObjectsOfType<EnemyBullet>());
        Assert.Equal((health, health < 100), (One<Player>().Health, One<AudioSource>()?.isPlaying == true));
    }

    [Fact]
    public void ShooterHoldsFireWhileAWallBlocksTheShot()
    {
        // The wall blocks the bullet, not the sight.
        Load("...P\n....\nS#..");
        var attacks = 0;
        One<BasicEnemyComp>().OnAttack.AddListener(() => attacks++);
        Scene.Run(0.02f);
        Assert.Equal((0, true), (attacks, One<BasicEnemyComp>().Velocity.y > 0));
    }

    [Theory]
    [InlineData(1f, 2)]
    [InlineData(0f, 0)]
    public void HitEnemyLosesHealthBleedsAndMayTakeHugeDamage(float probability, int huge)
    {
        // 20 of the 30 health is lost, so the fill shows 1/3. The hit points up, so the splat is
        // turned 90°. With probability 1 the expected y is 40, twenty times the direction's 2. The
        // splat lasts past 2.92 s but not to 3.12 s.
        Load("P.......E", 0.02f);
        var enemy = One<BasicEnemyComp>();
        Scene.Set(enemy, "massiveDamageProb", probability);
        var events = Vector3.zero;
        enemy.OnDamage.AddListener(() => events.x++);
        enemy.OnHugeDamage.AddListener(force => events += force);
        enemy.Hit(20, Vector2.zero, new Vector2(0, 2));
        Assert.Equal(new Vector3(1, 20 * huge), events);
        Assert.Equal(1 / 3f, Bar().Last(r => r.enabled).size.x, 5);
        Assert.Equal(90f, One<BloodSplat>().transform.rotation.eulerAngles.z, 3);
        Scene.Run(2.9f);
        Assert.NotNull(One<BloodSplat>());
        Scene.Run(0.2f);
        Assert.Null(One<BloodSplat>());
    }

    [Fact]
    public void EnemyKilledMidAttackDropsItsColliderAndBarAndNeitherMovesNorHurts()
    {
        // The hit of 30 matches maxHealth and kills the adjacent enemy, which then ignores the
        // player who walks past it.
        Load("PE..", 0.02f);
        var enemy = One<BasicEnemyComp>();
        enemy.Hit(30, Vector2.zero, new Vector2(1, 0));
        Scene.Run(0.4f);
        var position = enemy.transform.position;
        MoveTo(3.5f);
        Scene.Run(0.5f);
        Assert.False(enemy.GetComponent<CircleCollider2D>().enabled || Bar().Any(r => r.enabled));
        Assert.Equal((position, 100f), (enemy.transform.position, One<Player>().Health));
    }

    [Fact]
    public void EnemyBodyAnimatesWalkingAttackAndDeath()
    {
        Load("P...E", 0.1f);
        // Legs and Head are made in that order in Level.Enemy, so their animators are found in
        // that order.
        var (legs, head) = (Object.FindObjectsOfType<Animator>()[0], Object.FindObjectsOfType<Animator>()[1]);
        Assert.True(legs.GetBool("isWalking") && head.GetBool("aggresive") && !head.GetBool("attack"));
        Assert.Equal((2f, 360f), (legs.GetFloat("speed"), One<EnemyBody>().transform.rotation.eulerAngles.z));
        Scene.Run(2f);
        Assert.True(head.GetBool("attack") && !legs.GetBool("isWalking"));
        One<BasicEnemyComp>().Hit(30, Vector2.zero, new Vector2(1, 0));
        Scene.Run(0.02f);
        Assert.True(legs.GetBool("isDead") && head.GetBool("isDead"));
    }

    [Fact]
    public void HugeDamageKnocksDetritusOffDownToTheMinimum()
    {
        Load("P.......E", 0.02f);
        One<BasicEnemyComp>().Hit(30, Vector2.zero, new Vector2(1, 0));
        var hidden = Object.FindObjectsOfType<SpriteRenderer>().Where(r => !r.enabled).ToArray();
        var broken = Object.FindObjectsOfType<BrokenDetritus>();
        // Each hidden piece's sprite and width reappear in a BrokenDetritus of half that radius,
        // flying along +x and parented under the DetritusManager.
        Assert.Equal((2, 2), (hidden.Length, broken.Length));
        Assert.All(broken, b => Assert.Contains(hidden, r => r.sprite == b.GetComponent<SpriteRenderer>().sprite &&
            r.size.x / 2 == b.GetComponent<CircleCollider2D>().radius && b.GetComponent<Rigidbody2D>().velocity.x > 0 &&
            b.transform.parent == One<DetritusManager>().transform));
    }

    [Fact]
    public void LockedDoorStaysShutAndBlocksTheNavmeshUntilUnlockedThenOpensWhileSomeoneIsInside()
    {
        Load("P.L..");
        MoveTo(1.6f);
        var (open, navmesh) = (One<Animator>(), One<EnemyNavmesh>());
        // At 1.6 the player is 0.9 from the door, inside the 0.7 and 0.3 triggers' reach of 1.0.
        // While locked, the path from 4.5 gets no step; after the unlock and a 0.2 s run it steps
        // to 3.5.
        Assert.Equal((false, 4.5f), (open.GetBool("open"), navmesh.NextGo(new Vector3(4.5f, 0.5f)).x));
        One<DoorComp>().Unlock();
        Scene.Run(0.2f);
        Assert.Equal(3.5f, navmesh.NextGo(new Vector3(4.5f, 0.5f)).x);
        MoveTo(0.5f);
        MoveTo(1.6f);
        Assert.True(open.GetBool("open"));
        MoveTo(4.5f);
        Assert.False(open.GetBool("open"));
    }

    [Fact]
    public void KeyGoesToThePlayerUnlocksItsDoorAndRemovesItself()
    {
        // The key is at 0.5, the player at 1.5 and the locked door at 3.5, so walking onto the key
        // and then the door needs no other unlock.
        Load("kP.L");
        MoveTo(0.5f);
        Assert.Contains("Player got a key", log_.ToString());
        Assert.Null(One<KeyComp>());
        MoveTo(3.5f);
        Assert.True(One<Animator>().GetBool("open"));
    }

    [Fact]
    public void DoorAndKeyShareTheColourThatTintsTheDoorWhenValidated()
    {
        Load("kP.L");
        // The door's sprite is made after the key's, so it is the last; it stays white until the
        // first step tints it.
        var part = Object.FindObjectsOfType<SpriteRenderer>().Last();
        Assert.Equal(new Color(1, 1, 1), part.color);
        Scene.Run(0.02f);
        Assert.Equal(Color.yellow, part.color);
        Assert.All(Object.FindObjectsOfType<DoorColorUtil>(), u => Assert.Equal(Color.yellow, u.GetColor()));
    }

    [Fact]
    public void HealthPickupHealsAHurtPlayerUpToMaxAndStaysForAFullOne()
    {
        Load("hPh");
        var player = One<Player>();
        MoveTo(2.5f);
        player.Hurt(30);
        MoveTo(0.5f);
        // The first pickup is left while health is full; then 70 plus 25 gives 95, and the second
        // pickup caps health at 100 and goes away.
        Assert.Equal(95, player.Health);
        MoveTo(2.5f);
        Assert.Equal((100f, null), (player.Health, One<HealthPickup>()));
    }

    [Fact]
    public void AmmoPickupGivesItsTypeUpToMaxAndStaysForAFullPlayer()
    {
        Load("aaPaa");
        var player = One<Player>();
        Scene.Set(player, "maxAmmo", new[] { 25 });
        new[] { 0.5f, 1.5f, 3.5f, 4.5f }.ToList().ForEach(x => MoveTo(x));
        Assert.Equal((25, 1), (player.GetAmmo("bullets"), Object.FindObjectsOfType<AmmoPickup>().Length));
    }

    [Fact]
    public void PlayerEnteringTheGoalWinsTheLevel()
    {
        Load("P.G");
        MoveTo(2.5f);
        Assert.Contains("Level won", log_.ToString());
    }

    [Fact]
    public void GizmosDrawTheEnemyCirclesAndTheNavmeshCells()
    {
        Load("P.#....E", 0.02f);
        Scene.DrawGizmos(One<BasicEnemyComp>().gameObject);
        // The melee enemy's viewDistance 6, pursueCutoffDistance 1, commenceAttackDistance 1.2 and
        // attackDistance 1.5 from Level.Enemy, in the order drawn.
        Assert.Equal(new[] { 6f, 1f, 1.2f, 1.5f }, Gizmos.drawn.Select(d => d.radius));
        Scene.DrawGizmos(One<EnemyNavmesh>().gameObject);
        Assert.Equal("GGRGGGGG", string.Concat(Gizmos.drawn.Select(d => d.color.r > 0 ? 'R' : 'G')));
        Assert.Equal(new Vector3(-1, 0), Gizmos.drawn[1].to - Gizmos.drawn[1].from);
    }
}
