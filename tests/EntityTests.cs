/*
 * Scene tests for entity behaviour, each building a small world through SceneTest's helpers
 * (ground, entities, the player, the loader), advancing the clock with Run and asserting on speed,
 * facing, position, tags, the timer and sounds. The expected timings bracket an event between two
 * Run calls instead of naming an exact frame: an object still present after one step and gone
 * after the next. xUnit builds a fresh instance per test, so the constructor's Audio() call sets
 * up sound for each test on its own. GameManager fields are static and are set by some tests
 * before Loader is called.
 */
using UnityEngine;
using Xunit;

public class EntityTests : SceneTest
{
    /// <summary>
    /// Sounds are checked through Playing(audio, n) with a clip index: 0 after a stomp, 1 after a
    /// kick, 2 after an alert.
    /// </summary>
    private readonly AudioManager audio;

    public EntityTests() { audio = Audio(); }

    [Fact]
    public void WalkerWaitsToBeLoadedThenTurnsAtWallsAndLedges()
    {
        Ground(0f, -1f, 10f);
        Ground(-3f, 1f, 1f, 3f);
        // The fourth argument, -2, is the walker's starting speed; the walls are the ground blocks
        // made just above.
        EntityController goomba = Entity("Goomba", 0f, 0f, -2f);
        // Before Loader is called the walker must not move at all, even after half a second.
        Run(0.5f);
        Assert.Equal(0f, goomba.transform.position.x);
        Loader();
        Run(1f);
        // Within a second of loading, the speed flips from -2 to 2 and the scale x becomes -1, the
        // facing that goes with positive speed throughout these tests.
        Assert.Equal(2f, goomba.vel);
        Assert.Equal(-1f, goomba.transform.localScale.x);
        Assert.True(goomba.transform.position.x > -1.5f);
        Run(2.5f);
        Assert.Equal(-2f, goomba.vel);
        // The second turn must come before the walker runs off the right end of the floor, so x
        // ends between 3 and 4.6.
        Assert.InRange(goomba.transform.position.x, 3f, 4.6f);
    }

    [Fact]
    public void WalkersMeetingHeadOnBothTurn()
    {
        Loader();
        Ground(0f, -1f, 10f);
        // The two walkers start 3 apart and close at 4 per second, so they meet within 0.7 s and
        // each reverses its own speed.
        EntityController left = Entity("Goomba", -1.5f, 0f, 2f), right = Entity("Goomba", 1.5f, 0f, -2f);
        Run(0.7f);
        Assert.Equal(-2f, left.vel);
        Assert.Equal(2f, right.vel);
    }

    [Fact]
    public void StompedGoombaBouncesThePlayerDropsTimeAndGoes()
    {
        // In this mode a stomp is expected to add 2 seconds, so the timer goes from 10 to 12.
        GameManager.gamemode = "infinity";
        GameManager.timer = 10f;
        Loader();
        Ground(0f, -1f, 10f);
        EntityController goomba = Entity("Goomba", 0f, 0f);
        SpawnBonusParticle bonus = goomba.gameObject.AddComponent<SpawnBonusParticle>();
        // The tag is what lets FindWithTag find the spawned copy below.
        bonus.bonusParticle = Prefab(new GameObject("Bonus") { tag = "Bonus" });
        bonus.bonusParticle.AddComponent<SpriteRenderer>();
        bonus.bonusSprite = new Sprite();
        // The player starts one unit above the Goomba, so a single frame is enough for the stomp.
        PlayerBehavior player = Player(0f, 1f);
        Run(1f / 60f);
        Assert.Equal(15f, player.GetComponent<Rigidbody2D>().velocity.y);
        Assert.True(Playing(audio, 0));
        Assert.True(goomba.GetComponent<Animator>().GetBool("Stomped"));
        Assert.Equal(12f, GameManager.timer);
        GameObject particle = GameObject.FindWithTag("Bonus");
        // The bonus particle appears one unit above the stomped Goomba's position and carries the
        // sprite set on the spawner.
        Assert.Equal(new Vector3(0f, 1f, 0f), particle.transform.position);
        Assert.Same(bonus.bonusSprite, particle.GetComponent<SpriteRenderer>().sprite);
        Run(0.45f);
        Assert.True(goomba != null);
        Run(0.1f);
        // The stomped Goomba is removed between about 0.47 and 0.57 s after the stomp.
        Assert.True(goomba == null);
    }

    // Whether a powered player touching this entity loses the power-up.
    private static bool Hurts(string kind, float playerY, string tag = "Entity")
    {
        // Hurts runs three times inside one test, so each call resets the engine and sets up sound
        // and the loader again.
        Engine.Reset();
        Audio();
        Loader();
        EntityController e = Entity(kind, 0f, 0f, 0f, 0f);
        e.tag = tag;
        // Only the projectile case gets a trigger collider, as the hammer is tagged
        // EnemyProjectile.
        e.GetComponent<BoxCollider2D>().isTrigger = tag == "EnemyProjectile";
        PlayerBehavior player = Player(0f, playerY, 0f);
        player.powerup = 2;
        Run(1f / 60f);
        // A hit must drop the power straight from 2 to 0 within one frame.
        return player.powerup == 0;
    }

    [Fact]
    public void SideContactSpinyAndEnemyProjectilesHurt()
    {
        Assert.True(Hurts("Goomba", 0.2f));
        // Spiny and Hammer are touched from 0.9 above, nearly on top, so they must hurt from above
        // too, unlike the Goomba, which is touched from the side at 0.2.
        Assert.True(Hurts("Spiny", 0.9f));
        Assert.True(Hurts("Hammer", 0.9f, "EnemyProjectile"));
    }

    [Fact]
    public void StompedKoopaRestsAndKickedBecomesAShellGoingAway()
    {
        Loader();
        Ground(0f, -1f, 20f);
        // The prefab keeps the Shell's speed of -6, which the kicked shell is checked for later.
        EntityController shell = Prefab(Entity("Shell", 0f, 0f, -6f).gameObject).GetComponent<EntityController>();
        EntityController koopa = Entity("Koopa", 0f, 0f, -1f);
        koopa.references = new[] { shell.gameObject };
        koopa.metadata[0] = -1f;
        Run(0.2f);
        PlayerBehavior player = Player(koopa.transform.position.x, 1f);
        Run(1f / 60f);
        // The stomp sets the first metadata value to about 2000; here it is only required to be
        // above 1990.
        Assert.True(koopa.metadata[0] > 1990f);
        Vector3 rest = koopa.transform.position;
        Run(0.2f);
        Assert.Equal(rest, koopa.transform.position);

        // The kick comes from 0.8 to the right, so the shell's speed of -6 carries it away from
        // the player.
        player.transform.position = rest + new Vector3(0.8f, 0f, 0f);
        Run(1f / 60f);
        Assert.True(koopa == null);
        Assert.True(Playing(audio, 1));
        EntityController kicked = GameObject.FindWithTag("Entity").GetComponent<EntityController>();
        Assert.Equal("Shell", kicked.entityName);
        Assert.Equal(-6f, kicked.vel);
    }

    [Fact]
    public void StompedShellAndParatroopaTurnIntoTheirReference()
    {
        Loader();
        EntityController koopa = Prefab(Entity("Koopa", 0f, 0f, -1f).gameObject).GetComponent<EntityController>();
        EntityController shell = Entity("Shell", 0f, 0f, 0f, 0f), para = Entity("Paratroopa", 5f, 0f, 2f, 0f);
        shell.references = para.references = new[] { koopa.gameObject };
        shell.metadata[0] = -1f;
        para.transform.localScale = new Vector3(-1f, 1f, 1f);
        Player(0f, 1f, 0f);
        Player(5f, 1f, 0f);
        Run(1f / 60f);
        Assert.True(shell == null && para == null);
        GameObject[] koopas = GameObject.FindGameObjectsWithTag("Entity");
        Assert.Equal(2, koopas.Length);
        // The test expects the shell's replacement to come first in FindGameObjectsWithTag's
        // result.
        EntityController rested = koopas[0].GetComponent<EntityController>(), walking = koopas[1].GetComponent<EntityController>();
        Assert.Equal(2000f, rested.metadata[0]);
        // The Paratroopa's flipped scale of -1 carries over, and the walking Koopa goes at 1, the
        // size of the prefab's -1 speed.
        Assert.Equal(1f, walking.vel);
        Assert.Equal(-1f, walking.transform.localScale.x);
    }

    [Fact]
    public void GoombufAlertsThenAttacksUntilItTurns()
    {
        Loader();
        Ground(0f, -1f, 20f);
        Ground(-6f, 1f, 1f, 3f);
        EntityController goombuf = Entity("Goombuf", 0f, 0f, -1f);
        // The attack speed checked below, -3, has the size of the third value here.
        goombuf.metadata = new[] { -1f, 0f, 3f };
        goombuf.references = new[] { Prefab(new GameObject("Alert") { tag = "Alert" }) };
        // A trigger named PlayerPoint at the Goombuf's own spot is what it reacts to in the first
        // frame.
        Solid("PlayerPoint", 0f, 0f).GetComponent<BoxCollider2D>().isTrigger = true;
        Run(1f / 60f);
        Assert.Equal(-1f, goombuf.metadata[1]);
        Assert.NotNull(GameObject.FindWithTag("Alert"));
        Assert.True(Playing(audio, 2));
        Run(0.4f);
        // After the alert the Goombuf holds still for at least 0.4 s before attacking.
        Assert.Equal(0f, goombuf.transform.position.x, 2);
        Run(0.3f);
        Assert.Equal(-3f, goombuf.vel);
        Assert.True(goombuf.GetComponent<Animator>().GetBool("Attack"));
        Run(2f);
        // After hitting the wall at -6 it goes back to speed 1, the reverse of its starting -1,
        // and the second metadata value returns to 0.
        Assert.Equal(1f, goombuf.vel);
        Assert.Equal(0f, goombuf.metadata[1]);
    }

    [Fact]
    public void BroFacesThePlayerPacesAndThrowsHammers()
    {
        Loader();
        Ground(0f, -1f, 20f);
        EntityController bro = Entity("Bro", 0f, 0f, 1f);
        bro.references = new[] { Prefab(Entity("Hammer", 0f, 0f, 3f).gameObject) };
        Player(5f, 0f);
        Run(1f / 60f);
        // The Bro faces the player at x 5 at once; scale x -1 is the facing that goes with
        // positive speed.
        Assert.Equal(-1f, bro.transform.localScale.x);
        Run(49f / 60f);
        Assert.Equal(-1f, bro.vel);
        GameObject hammer = null;
        // The loop is capped at 120 frames so that a missing throw fails the assertion instead of
        // looping forever.
        for (int i = 0; i < 120 && hammer == null; i++)
        {
            Run(1f / 60f);
            hammer = GameObject.FindWithTag("EnemyProjectile");
        }
        // The first hammer must not appear before about 1.45 s on the shared clock.
        Assert.True(Time.time >= 1.45f && hammer != null);
        Assert.Equal(3f, hammer.GetComponent<EntityController>().vel);
    }

    [Fact]
    public void BulletSpinsOrHomesAndFallsWhenStomped()
    {
        Loader();
        EntityController spinner = Entity("Bullet", 0f, 0f, 4f, 0f), homer = Entity("Bullet", 20f, 0f, 4f, 0f);
        // With a heading of 90 degrees the spinner moves straight up, so its y speed equals the
        // speed of 4.
        spinner.metadata[0] = 90f;
        spinner.wallCheck = homer.wallCheck = new Transform[0];
        Player(20f, 10f, 0f);
        Run(1f);
        Assert.Equal(90f, spinner.transform.rotation.eulerAngles.z, 0);
        Assert.Equal(4f, spinner.GetComponent<Rigidbody2D>().velocity.y, 1);
        // The player is straight above the homing bullet, at 90 degrees, but after one second the
        // bullet has only turned to 60.
        Assert.Equal(60f, homer.transform.rotation.eulerAngles.z, 0);

        Box(Child("PlayerCollision", homer.gameObject));
        Box(Child("EntityCollision", homer.gameObject));
        Player(homer.transform.position.x, homer.transform.position.y + 1f);
        Run(1f / 60f);
        // A stomp strips both collision children and sets gravity scale 6, so after half a second
        // the bullet is falling faster than 10.
        Assert.Null(homer.transform.Find("PlayerCollision"));
        Assert.Null(homer.transform.Find("EntityCollision"));
        Assert.Equal(6f, homer.GetComponent<Rigidbody2D>().gravityScale);
        Run(0.5f);
        Assert.True(homer.GetComponent<Rigidbody2D>().velocity.y < -10f);
    }

    [Fact]
    public void PowerupGivesItselfOrTimeWhenNoBetter()
    {
        GameManager.gamemode = "infinity";
        GameManager.timer = 10f;
        Loader();
        PlayerBehavior player = Player(0f, 0f, 0f);
        EntityController flower = Entity("Powerup", 0.5f, 0f, 0f, 0f);
        flower.metadata[0] = 2f;
        Run(1f / 60f);
        Assert.Equal(2, player.powerup);
        Assert.True(flower == null);
        // A better power-up is applied and leaves the timer alone; one no better than the current
        // power adds 2 seconds instead (10 to 12).
        Assert.Equal(10f, GameManager.timer);
        Entity("Powerup", -0.5f, 0f, 0f, 0f).metadata[0] = 1f;
        Run(1f / 60f);
        Assert.Equal(2, player.powerup);
        Assert.Equal(12f, GameManager.timer);
    }

    [Fact]
    public void FireballKillsUnlessImmuneAndIsRefunded()
    {
        Loader();
        PlayerBehavior player = Player(-8f, 0f, 0f);
        player.powerup = 2;
        EntityController goomba = Entity("Goomba", 0f, 0f, 0f, 0f), immune = Entity("Goomba", 3f, 0f, 0f, 0f);
        immune.immuneToFire = true;
        Projectile("Fireball", player, 0f);
        Projectile("Fireball", player, 3f);
        Run(1f / 60f);
        // Both fireballs land in the first frame; only the Goomba without fire immunity dies, and
        // ammo reads 2 afterwards.
        Assert.False(goomba.alive);
        Assert.True(immune.alive);
        Assert.Equal(2, player.ammo);
        Run(1f / 60f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("PlayerProjectile"));
    }

    [Fact]
    public void IceballFreezesOrKillsAndGoesOnItsThirdBounce()
    {
        Loader();
        PlayerBehavior player = Player(-8f, 5f, 0f);
        EntityController goomba = Entity("Goomba", 0f, 0f, 0f, 0f), fragile = Entity("Goomba", 3f, 0f, 0f, 0f);
        fragile.dieWhenFrozen = true;
        GameObject ice = IcePrefab();
        Projectile("Iceball", player, 0f).references[1] = ice;
        Projectile("Iceball", player, 3f).references[1] = ice;
        Run(1f / 60f);
        // A frozen enemy stays alive but is moved below -1000 while a FrozenEnemy refers to it.
        Assert.True(goomba.alive && goomba.transform.position.y < -1000f);
        Assert.Same(goomba.gameObject, Object.FindObjectOfType<FrozenEnemy>().reference);
        Run(1f / 60f);
        Assert.True(fragile == null);

        Ground(10f, -1f, 3f);
        EntityController bouncer = Projectile("Iceball", player, 10f);
        bouncer.GetComponent<BoxCollider2D>().isTrigger = false;
        bouncer.GetComponent<Rigidbody2D>().gravityScale = 1f;
        bouncer.bVel = 5f;
        // Only the first two wall checks are kept. The ball, now solid with gravity 1 and a bounce
        // speed of 5, must survive 1.5 s and be gone by 3 s.
        bouncer.wallCheck = new[] { bouncer.wallCheck[0], bouncer.wallCheck[1] };
        Run(1.5f);
        Assert.True(bouncer != null);
        Run(1.5f);
        Assert.True(bouncer == null);
    }

    [Fact]
    public void ProjectilesGoAtWallsAndOutsideTheLoadedArea()
    {
        Loader(20f);
        Ground(0f, -1f, 40f);
        Ground(3f, 0f, 1f);
        PlayerBehavior player = Player(0f, 5f, 0f);
        player.powerup = 2;
        EntityController toWall = Projectile("Fireball", player, 0f, 5f), away = Projectile("Fireball", player, -8f, -5f);
        Run(0.4f);
        // The fireball aimed at the block at x 3 is gone within 0.4 s, while the one fired away at
        // -5 is still flying.
        Assert.True(toWall == null && away != null);
        Assert.Equal(1, player.ammo);
        player.powerup = 3;
        Run(1f);
        Assert.True(away == null);
        // The second fireball leaves the loaded area after the power has changed to 3, and the
        // test expects ammo to stay at 1.
        Assert.Equal(1, player.ammo);
    }

    [Fact]
    public void KoBumpedBlockAndDeathBarrierKill()
    {
        Loader();
        EntityController knocked = Entity("Goomba", 0f, 0f, 0f, 0f), bumped = Entity("Goomba", 5f, 0f), barred = Entity("Goomba", 10f, 0f);
        Solid("KO", 1f, 0f);
        Solid("BumpedBlock", 5f, -1f);
        Solid("DeathBarrier", 10f, -1f);
        Run(1f / 60f);
        Assert.False(knocked.alive || bumped.alive || barred.alive);
        // A KO hit flips the enemy to 180 degrees, throws it up at 15 and removes its collider.
        Assert.Equal(180f, knocked.transform.rotation.eulerAngles.z, 1);
        Assert.Equal(15f, knocked.GetComponent<Rigidbody2D>().velocity.y);
        Assert.Null(knocked.GetComponent<Collider2D>());
        Run(3.9f);
        Assert.True(barred == null);
        Assert.True(knocked != null);
        Run(0.2f);
        // The knocked Goomba is removed between 3.9 and 4.1 s, later than the one killed by the
        // barrier.
        Assert.True(knocked == null);
    }

    [Fact]
    public void MovingPlatformCarriesEntities()
    {
        Loader();
        EntityController rider = Entity("Goomba", 0f, 0f, 0f, 0f);
        GameObject platform = Solid("MovingPlatform", 0f, -0.5f, 3f);
        platform.GetComponent<BoxCollider2D>().isTrigger = true;
        Run(1f / 60f);
        platform.transform.position += new Vector3(2f, 0f, 0f);
        // One frame on the platform is enough to parent the rider, so moving the platform by 2
        // moves the rider by 2 without running a frame.
        Assert.Equal(2f, rider.transform.position.x, 3);
        rider.transform.position = new Vector3(10f, 0f, 0f);
        Run(1f / 60f);
        // Once the rider is away from the platform, the next frame clears its parent.
        Assert.Null(rider.transform.parent);
    }

    [Fact]
    public void FuzzyAndMovingObjectsSkipTheRoutine()
    {
        Loader();
        EntityController fuzzy = Entity("Fuzzy", 0f, 0f, -3f, 0f), carried = Entity("Goomba", 5f, 0f, -3f, 0f);
        carried.gameObject.AddComponent<MovingObjects>();
        Run(0.5f);
        Assert.Equal(0f, fuzzy.transform.position.x);
        // Both were given a speed of -3, yet neither moves in half a second.
        Assert.Equal(5f, carried.transform.position.x);
    }

    [Fact]
    public void IceTakesTheEntitysSizeAndThawsWhereItRests()
    {
        Loader();
        Ground(0f, -1f, 20f);
        EntityController goomba = Entity("Goomba", 0f, 0f);
        goomba.spriteSize = new Vector2(2f, 2f);
        goomba.Freeze(IcePrefab());
        Run(1f / 60f);
        FrozenEnemy ice = Object.FindObjectOfType<FrozenEnemy>();
        // With a 2 by 2 sprite the ice box is 2.125 square, 0.125 larger than the sprite, with
        // offset 0.5.
        Assert.Equal(new Vector2(2.125f, 2.125f), ice.GetComponent<BoxCollider2D>().size);
        Assert.Equal(new Vector2(0.5f, 0.5f), ice.GetComponent<BoxCollider2D>().offset);
        Assert.Equal(0.5f, ice.spriteRenderers[1].transform.localPosition.x);
        Assert.Same(ice.frozenSprites[0], ice.spriteRenderers[0].sprite);
        Assert.Same(goomba.GetComponent<SpriteRenderer>().sprite, ice.enemy.sprite);
        Run(11.8f);
        Assert.True(ice != null);
        Run(0.3f);
        Assert.True(ice == null && goomba.alive);
        // The ice thaws at about 12 seconds, and the Goomba comes back alive where it rests on the
        // ground.
        Assert.Equal(0f, goomba.transform.position.y, 1);
    }

    [Fact]
    public void IceWaitsWhilePausedShakesThenFallsAndShatters()
    {
        Loader();
        Ground(0f, -4f, 20f);
        EntityController goomba = Entity("Goomba", 0f, 0f, 0f, 0f);
        goomba.Freeze(IcePrefab());
        GameManager.allowEntityMovement = false;
        Run(5f);
        FrozenEnemy ice = Object.FindObjectOfType<FrozenEnemy>();
        // While movement is off, the ice hangs at y 0 for 5 seconds even though the ground is at
        // -4.
        Assert.Equal(0f, ice.transform.position.y);
        GameManager.allowEntityMovement = true;
        Run(1f);
        Assert.Equal(0f, ice.spriteRenderers[0].transform.localPosition.x);
        Run(2.5f);
        float shake = 0f;
        for (int i = 0; i < 5; i++)
        {
            Run(1f / 60f);
            // Absolute offsets are summed because the shake swings to both sides of 0, so signed
            // values could cancel out.
            shake = Mathf.Abs(ice.spriteRenderers[0].transform.localPosition.x) + shake;
        }
        Assert.True(shake > 0.05f && ice.transform.position.y == 0f);
        Run(1.5f);
        Assert.True(ice == null);
        Assert.False(goomba.alive);
        // The ice shatters before reaching the ground at -4, and the Goomba dies with it.
        Assert.True(goomba.transform.position.y > -4f);
    }
}
