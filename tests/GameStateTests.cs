/*
 * Checks the game-wide state that GameManager keeps in static fields, and the HUD that reads it.
 * Each test sets the statics, builds a camera and a manager in a fresh scene, steps frames with
 * Run, and then asserts on the statics. The tests cover the countdown timer, the distance reading,
 * the P-switch, infinity-mode start-up and the quit request. The last test drives UIManager's text
 * and colours from coins, timer, distance and the Roulette's active flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameStateTests : SceneTest
{
    private static GameManager Manager()
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // One 60 Hz frame lets the manager's start-up code run before the caller reads any state,
        // so timer checks must allow for this frame.
        Run(1f / 60f);
        return manager;
    }

    [Fact]
    public void TimerFallsOneSecondPerSecond()
    {
        Camera();
        Manager();
        float start = GameManager.timer;
        Run(1f);
        Assert.Equal(start - 1f, GameManager.timer, 2);
        // With entity movement stopped the timer no longer falls, so after the second second it
        // still reads start - 1.
        GameManager.allowEntityMovement = false;
        Run(1f);
        Assert.Equal(start - 1f, GameManager.timer, 2);
    }

    [Fact]
    public void InfinityStartBeginsANewRun()
    {
        // These values stand in the statics as leftovers from an earlier run; the assertions show
        // infinity start-up resets all of them except the high score, which it reads back from
        // PlayerPrefs.
        GameManager.gamemode = "infinity";
        GameManager.coins = 12;
        GameManager.startingPowerup[1] = 3;
        GameManager.allowEntityMovement = false;
        InfiniteModeGeneration.distanceGenerated = 300;
        InfiniteModeGeneration.powerupSpawn = new Vector3(400f, 1f, 1f);
        PlayerPrefs.SetInt("GM/tempInfinityHighScore", 77);
        Camera();
        Manager();
        Assert.Equal(77, GameManager.tempInfinityHighScore);
        Assert.True(GameManager.allowEntityMovement);
        Assert.Equal(0, GameManager.coins);
        Assert.Equal(new[] { 0, 0 }, GameManager.startingPowerup);
        Assert.Equal(0, InfiniteModeGeneration.distanceGenerated);
        Assert.Equal(new Vector3(0f, 100f, 30f), InfiniteModeGeneration.powerupSpawn);
        Assert.Equal(new Vector3(175f, 200f, 10f), InfiniteModeGeneration.moonSpawn);
        Assert.Equal("retro", GameManager.cameraScrollType);
        Assert.Equal(150f, GameManager.timerMax);
        // The infinity timer starts at 30, and the one frame stepped by Manager() takes it to 30 -
        // 1/60.
        Assert.Equal(30f - 1f / 60f, GameManager.timer, 3);
    }

    [Fact]
    public void DistanceNeverFallsAndPSwitchTimesOut()
    {
        GameObject camera = Camera();
        GameManager manager = Manager();
        // With the camera at 12.7 the distance reads 12; moving the camera back to 5 leaves it at
        // 12, because the distance does not fall.
        camera.transform.position = new Vector3(12.7f, 0f, 0f);
        Run(1f / 60f);
        camera.transform.position = new Vector3(5f, 0f, 0f);
        Run(1f / 60f);
        Assert.Equal(12, GameManager.distance);

        // With no argument the P-switch lasts 10 s: it is still on at 9.9 s and off by 10.1 s.
        // PSwitch(1f) lasts 1 s, so it is on at 0.9 s and off by 1.1 s.
        manager.PSwitch();
        Run(9.9f);
        Assert.True(GameManager.pSwitchActive);
        Run(0.2f);
        Assert.False(GameManager.pSwitchActive);
        manager.PSwitch(1f);
        Run(0.9f);
        Assert.True(GameManager.pSwitchActive);
        Run(0.2f);
        Assert.False(GameManager.pSwitchActive);
    }

    [Fact]
    public void InfinityTimerRateFollowsDistanceAndTheTimerIsCapped()
    {
        GameManager.gamemode = "infinity";
        // Starting with the camera at 492 gives a timer rate of exactly 1.
        GameObject camera = Camera(492f);
        Manager();
        Assert.Equal(1f, GameManager.timerRate);
        camera.transform.position = new Vector3(1000f, 0f, 0f);
        Run(1f / 60f);
        // At x = 1000 the rate is 510^(1000/40000) - 0.01, about 1.1687 - 0.01 = 1.1587.
        Assert.Equal(Mathf.Pow(510f, 1000f / 40000f) - 0.01f, GameManager.timerRate, 4);
        camera.transform.position = new Vector3(4000f, 0f, 0f);
        Run(1f / 60f);
        // At x = 4000 a logarithmic form is used instead: ln(2500)/2 - 1.85, about 3.912 - 1.85 =
        // 2.062.
        Assert.Equal(Mathf.Log(2500f) / 2f - 1.85f, GameManager.timerRate, 4);

        GameManager.allowEntityMovement = false;
        // Even with movement stopped, a timer above timerMax (150 in infinity mode) is clamped
        // down on the next frame.
        GameManager.timer = 500f;
        Run(1f / 60f);
        Assert.Equal(150f, GameManager.timer);
    }

    [Fact]
    public void QuitGameEndsTheRun()
    {
        Camera();
        Manager().QuitGame();
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void HudShowsCoinsTimerDistanceAndRoulette()
    {
        // The HUD object carries a Roulette that UIManager reads, and each display is a child Text
        // or Image.
        GameObject hud = new GameObject("HUD", typeof(Roulette));
        UIManager ui = hud.AddComponent<UIManager>();
        ui.coinCounter = Child("Coins", hud).AddComponent<Text>();
        ui.timer = Child("Timer", hud).AddComponent<Text>();
        ui.distanceCounter = Child("Distance", hud).AddComponent<Text>();
        ui.rouletteLabel = Child("Label", hud).AddComponent<Text>();
        ui.roulette = Child("Roulette", hud).AddComponent<Image>();
        ui.rouletteItem = Child("Item", hud).AddComponent<Image>();
        GameManager.coins = 7;
        GameManager.timer = 7.2f;
        GameManager.distance = 42;
        Run(1f / 60f);
        Assert.Equal("7", ui.coinCounter.text);
        // A timer of 7.2 s is shown as "008", rounded up and padded to three digits.
        Assert.Equal("008", ui.timer.text);
        Assert.Equal("42", ui.distanceCounter.text);
        Assert.Equal(80f / 255f, ui.roulette.color.a, 3);
        Assert.False(ui.rouletteLabel.enabled);

        GameManager.timer = 9.2f;
        Run(1f / 60f);
        // At 9.2 the green channel is 0 and at 9.5 it is 1, so inside the same displayed second
        // the colour depends on the fractional part of the time.
        Assert.Equal(0f, ui.timer.color.g);
        GameManager.timer = 9.5f;
        Run(1f / 60f);
        Assert.Equal(1f, ui.timer.color.g);

        // An active roulette is drawn at full alpha, against 80/255 when inactive; with 7 coins
        // the label stays hidden.
        hud.GetComponent<Roulette>().active = true;
        Run(1f / 60f);
        Assert.Equal(1f, ui.roulette.color.a);
        Assert.False(ui.rouletteLabel.enabled);

        // Once coins reach 50 the label appears, showing "CTRL" for keyboard input. Its red
        // channel is 180/255 at 12.1 s and 1 at 12.5 s, and controller input switches the text to
        // "L/R".
        GameManager.coins = 50;
        GameManager.timer = 12.1f;
        Run(1f / 60f);
        Assert.True(ui.rouletteLabel.enabled);
        Assert.Equal("CTRL", ui.rouletteLabel.text);
        Assert.Equal(180f / 255f, ui.rouletteLabel.color.r, 3);
        GameManager.timer = 12.5f;
        CheckInputMethod.currentInputMethod = "Controller";
        Run(1f / 60f);
        Assert.Equal("L/R", ui.rouletteLabel.text);
        Assert.Equal(1f, ui.rouletteLabel.color.r);
    }
}
