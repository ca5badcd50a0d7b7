/*
 * Exercises power-ups, player death and a shell bumping a block, with the shared sound set built
 * in the constructor. A Spiny touching the player strips its power-ups and stops entity movement
 * after a delay. With no power-up left, the player dies and the level scene is rebuilt through
 * Engine.scenes, which the second test counts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests : SceneTest
{
    public PlayerTests() { Audio(); }

    [Fact]
    public void PowerupsNeverDowngradeAndAHitTakesThemWithSafeTime()
    {
        PlayerBehavior player = Player(0f, 0f, 0f);
        // A lower power-up is ignored: 2 followed by 1 stays 2, while 3 replaces it.
        player.Powerup(2);
        player.Powerup(1);
        Assert.Equal(2, player.powerup);
        player.Powerup(3);
        Assert.Equal(3, player.powerup);
        Fader();
        Loader();
        // A Spiny at x = 0.5 overlaps the player. The power-up drops to 0 while movement continues
        // until between 1.9 s and 2.1 s.
        Entity("Spiny", 0.5f, 0f, 0f, 0f);
        Run(1.9f);
        Assert.Equal(0, player.powerup);
        Assert.True(GameManager.allowEntityMovement);
        Run(0.2f);
        Assert.False(GameManager.allowEntityMovement);
    }

    [Fact]
    public void UnpoweredPlayerDiesOnceAndTheSceneStartsAgain()
    {
        int builds = 0;
        Engine.scenes["Level"] = () =>
        {
            builds++;
            Audio();
            Fader();
            Loader();
            Player(0f, 0f, 0f);
            // Only the first build has a Spiny, so the restarted level does not kill the player
            // again.
            if (builds == 1) { Entity("Spiny", 0.5f, 0f, 0f, 0f); }
        };
        SceneManager.LoadScene("Level");
        Run(0.1f);
        Assert.False(GameManager.allowEntityMovement);
        Run(1.9f);
        Assert.Equal(1, builds);
        Run(0.1f);
        Assert.Equal(2, builds);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.True(GameManager.allowEntityMovement);
    }

    [Fact]
    public void MovingShellBumpsABlockAndOtherHitsDoNot()
    {
        Loader();
        Ground(0f, -1f, 20f);
        GameObject block = Ground(-4f, 0f, 3f);
        block.AddComponent<BlockController>();
        EntityController rider = Entity("Goomba", -4f, 1f);
        EntityController walker = Entity("Goomba", 0f, 0f, -2f);
        Run(1f);
        Assert.Equal(2f, walker.vel);
        Assert.True(rider.alive);
        Object.Destroy(walker.gameObject);
        Entity("Shell", 0f, 0f, -6f);
        // The shell moves left at 6 from x = 0 toward the block at x = -4, and up to 30 frames are
        // allowed for the bump. The walker that reached the block only turned round (vel 2), while
        // the shell's bump kills the Goomba standing on the block one frame later. The block's tag
        // returns to "Ground" within 0.3 s.
        for (int i = 0; i < 30 && block.tag == "Ground"; i++) { Run(1f / 60f); }
        Assert.Equal("BumpedBlock", block.tag);
        Run(1f / 60f);
        Assert.False(rider.alive);
        Run(0.3f);
        Assert.Equal("Ground", block.tag);
    }
}
