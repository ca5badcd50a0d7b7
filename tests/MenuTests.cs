/*
 * Covers the title screen, settings, the scene fader, the credits scroller, input-method detection
 * and AudioManager's sound lookup. Title builds a StartScreen with a fader and an input checker,
 * and registers a "Level" scene whose build only counts loads, so a test can tell the frame at
 * which the fade hands over. Held keys and axes come from Engine.Hold and Engine.SetAxis. Settings
 * are read from and written to PlayerPrefs under "settings/" keys, and ResetGameData clears the
 * game-data keys while keeping those.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : SceneTest
{
    private int loads;

    private StartScreen Title()
    {
        // Building the "Level" scene only counts loads, so loads shows how many times the title
        // screen moved on.
        Engine.scenes["Level"] = () => loads++;
        Fader();
        new GameObject("Input", typeof(CheckInputMethod));
        GameObject start = new GameObject("StartScreen");
        StartScreen screen = start.AddComponent<StartScreen>();
        screen.nextScene = "Level";
        screen.startText = Child("Prompt", start).AddComponent<Text>();
        screen.startButton = Child("Button", start).AddComponent<Button>();
        screen.settingsMenu = new GameObject("Settings");
        screen.controlsScreen = new GameObject("Controls");
        screen.creditsMenu = new GameObject("Credits");
        // Running 0.1 s lets StartScreen set its prompt and hide the three submenus before any
        // assertion.
        Run(0.1f);
        return screen;
    }

    [Fact]
    public void StartGameFadesIntoTheNextScene()
    {
        StartScreen screen = Title();
        Assert.Equal("PRESS SPACE TO START", screen.startText.text);
        Assert.False(screen.settingsMenu.activeSelf || screen.controlsScreen.activeSelf || screen.creditsMenu.activeSelf);
        // After "Start Game" is held, the load falls between 1.9 s and 2.1 s, which is the length
        // of the fade-out, and "Level" becomes the active scene.
        Engine.Hold("Start Game");
        Run(1.9f);
        Assert.Equal(0, loads);
        Run(0.2f);
        Assert.Equal(1, loads);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ControllerPromptAndStartWaitForAnEnabledButton()
    {
        StartScreen screen = Title();
        // Any joystick button switches the prompt to the controller text within 0.1 s.
        Engine.Hold("joystick button 0");
        Run(0.1f);
        Assert.Equal("PRESS L + R TO START", screen.startText.text);
        // Holding L and R (joystick buttons 4 and 5) starts nothing for 2.5 s while the start
        // button is disabled; once it is enabled again, the load comes within 2.2 s.
        screen.startButton.enabled = false;
        Engine.Hold("joystick button 4");
        Engine.Hold("joystick button 5");
        Run(2.5f);
        Assert.Equal(0, loads);
        screen.startButton.enabled = true;
        Run(2.2f);
        Assert.Equal(1, loads);
    }

    [Fact]
    public void MenusOpenAndGoBackToStart()
    {
        StartScreen screen = Title();
        // Each open call shows its menu and deactivates the start screen; BackToStart reactivates
        // the screen and hides all three menus.
        screen.OpenSettings();
        Assert.True(screen.settingsMenu.activeSelf && !screen.gameObject.activeSelf);
        screen.BackToStart();
        screen.OpenControls();
        Assert.True(screen.controlsScreen.activeSelf && !screen.gameObject.activeSelf);
        screen.BackToStart();
        screen.OpenCredits();
        Assert.True(screen.creditsMenu.activeSelf && !screen.gameObject.activeSelf);
        screen.BackToStart();
        Assert.True(screen.gameObject.activeSelf);
        Assert.False(screen.settingsMenu.activeSelf || screen.controlsScreen.activeSelf || screen.creditsMenu.activeSelf);
    }

    [Fact]
    public void SettingsLoadStoreAndReset()
    {
        // Only music volume and autosprint are stored, so the SFX slider falls back to its default
        // of 1.
        PlayerPrefs.SetFloat("settings/musicVolume", 0.3f);
        PlayerPrefs.SetFloat("settings/autosprint", 1f);
        GameObject menu = new GameObject("Settings");
        Settings settings = menu.AddComponent<Settings>();
        settings.musicSlider = Child("Music", menu).AddComponent<Slider>();
        settings.sfxSlider = Child("SFX", menu).AddComponent<Slider>();
        settings.autoSprintEnabledText = Child("AutoSprint", menu).AddComponent<Text>();
        Run(1f / 60f);
        Assert.Equal(0.3f, settings.musicSlider.value);
        Assert.Equal(1f, settings.sfxSlider.value);
        Assert.True(Settings.enableAutoSprint);

        // A slider change is applied on the next frame, both to the static volume and to
        // PlayerPrefs.
        settings.sfxSlider.value = 0.5f;
        Run(1f / 60f);
        Assert.Equal(0.5f, Settings.sfxVolume);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("settings/sfxVolume", 1f));

        // Autosprint is stored as a float, 0 for off and 1 for on, and the label is updated at
        // once.
        settings.ToggleAutoSprint();
        Assert.Equal("OFF", settings.autoSprintEnabledText.text);
        Assert.Equal(0f, PlayerPrefs.GetFloat("settings/autosprint", 1f));
        settings.ToggleAutoSprint();
        Assert.Equal("ON", settings.autoSprintEnabledText.text);

        settings.SetCharacter("Luigi");
        Assert.Equal("Luigi", Settings.characterSelection);
        PlayerPrefs.SetInt("GM/tempInfinityHighScore", 40);
        // Reset sets the high score to 0 but leaves settings keys such as music volume untouched.
        settings.ResetGameData();
        Assert.Equal(0, PlayerPrefs.GetInt("GM/tempInfinityHighScore", -1));
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("settings/musicVolume", 1f));
    }

    [Fact]
    public void SceneFadesInThenFadesToAnother()
    {
        // This leftover pause state is cleared in the fader's first frame: timeScale returns to 1
        // and paused to false.
        Time.timeScale = 0f;
        PauseMenu.paused = true;
        Engine.scenes["Next"] = () => loads++;
        SceneFader fader = Fader();
        Run(1f / 60f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PauseMenu.paused);
        Assert.True(fader.image.enabled);
        // The fade-in takes about 2 s, after which the image is disabled so it no longer covers
        // the scene.
        Run(2.1f);
        Assert.False(fader.image.enabled);

        GameManager.allowEntityMovement = false;
        // During FadeTo the image is nearly opaque by 1.9 s, and the load comes between 1.9 s and
        // 2.1 s. Entity movement, stopped beforehand, is not turned back on by the fade.
        fader.FadeTo("Next");
        Run(1.9f);
        Assert.Equal(0, loads);
        Assert.True(fader.image.enabled && fader.image.color.a > 0.9f);
        Run(0.2f);
        Assert.Equal(1, loads);
        Assert.False(GameManager.allowEntityMovement);
    }

    [Fact]
    public void CreditsScrollWithTheVerticalAxisWithinBounds()
    {
        GameObject credits = new GameObject("Credits", typeof(RectTransform));
        Scroller scroller = credits.AddComponent<Scroller>();
        // Bounds given high-to-low are swapped to (0, 1) on the first frame. Pivot y starts at 0.5
        // and is held within the bounds: a second of upward input brings it to 1, and a second of
        // downward input brings it to 0.
        scroller.bounds = new Vector2(1f, 0f);
        Engine.SetAxis("Vertical", 1f);
        Run(0.2f);
        Assert.Equal(new Vector2(0f, 1f), scroller.bounds);
        Assert.Equal(0.5f, credits.GetComponent<RectTransform>().pivot.y, 3);
        Run(1f);
        Assert.Equal(1f, credits.GetComponent<RectTransform>().pivot.y);
        Engine.SetAxis("Vertical", -1f);
        Run(1f);
        Assert.Equal(0f, credits.GetComponent<RectTransform>().pivot.y);
    }

    [Fact]
    public void InputMethodFollowsTheLastDeviceUsed()
    {
        new GameObject("Input", typeof(CheckInputMethod));
        // A joystick press keeps the method at "Controller" after release, and a single frame of
        // space switches it to "Keyboard".
        Engine.Hold("joystick button 3");
        Run(1f / 60f);
        Engine.Release("joystick button 3");
        Run(0.5f);
        Assert.Equal("Controller", CheckInputMethod.currentInputMethod);
        Engine.Hold("space");
        Run(1f / 60f);
        Assert.Equal("Keyboard", CheckInputMethod.currentInputMethod);
    }

    [Fact]
    public void SoundsPlayFromTheGameStylesSetAtTheirSetting()
    {
        Sound stomp = new Sound { name = "Stomp", file = new AudioClip(), volume = 0.5f, isSFX = true };
        Sound theme = new Sound { name = "Theme", file = new AudioClip(), loop = true };
        Sound other = new Sound { name = "Stomp", file = new AudioClip() };
        AudioManager audio = new GameObject("Audio").AddComponent<AudioManager>();
        // Sounds come from the "SMB" set, so the "Other" set's Stomp of the same name stays
        // silent; the unknown name "Missing" plays nothing.
        audio.soundSets = new[] { new SoundSet { game = "Other", sounds = new[] { other } }, new SoundSet { game = "SMB", sounds = new[] { stomp, theme } } };
        Settings.sfxVolume = 0.8f;
        Settings.musicVolume = 0.6f;
        Run(1f / 60f);
        audio.PlaySound("Stomp");
        audio.PlaySound("Theme");
        audio.PlaySound("Missing");
        Assert.True(stomp.source.isPlaying && theme.source.isPlaying && theme.source.loop);
        Assert.False(other.source.isPlaying);
        // Stomp is an SFX sound: 0.5 × SFX setting 0.8 = 0.4. Theme is not marked SFX and ends at
        // the music setting of 0.6.
        Assert.Equal(0.4f, stomp.source.volume, 3);
        Assert.Equal(0.6f, theme.source.volume, 3);
    }
}
