// The start: does the engine's part and no more. It builds the title and the infinity level as
// the engine's scene files would hold them (blank sprites and clips), then, for each line of
// standard input, holds the names on it (split by +) for one frame, runs one second of frames
// and prints the scene's name and each active Text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Every Text made through Label in the scene being built; Common empties it at each scene
    /// build, and Main prints the active ones after each input line.
    /// </summary>
    private static readonly List<Text> texts = new List<Text>();

    public static void Main()
    {
        // Scenes are built by name from this table, so each name passed to LoadScene must be a key
        // here.
        Engine.scenes["Title"] = Title;
        Engine.scenes["Infinity"] = Infinity;
        SceneManager.LoadScene("Title");
        // Step builds a pending scene only at its end, so this zero-length step builds Title
        // without running any frame time.
        Engine.Step(0f);
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            // A line such as "Jump + Submit" gives ["Jump", "Submit"]; an empty line holds nothing
            // but still runs one second.
            string[] names = line.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // Hold marks a name as down only if it was not already held, so a name repeated on a
            // line is pressed once.
            foreach (string n in names) { Engine.Hold(n); }
            // Sixty steps of 1/60 s make one second; the loop stops early once a script asks to
            // quit.
            for (int i = 0; i < 60 && !Engine.quitRequested; i++)
            {
                Engine.Step(1f / 60f);
                // Releasing after the first step makes each name a one-frame press: held and down
                // in step 0, up from step 1 on.
                if (i == 0) { foreach (string n in names) { Engine.Release(n); } }
            }
            Console.WriteLine(SceneManager.GetActiveScene().name);
            foreach (Text t in texts)
            {
                // The null test also drops a Text destroyed by a scene change, since a destroyed
                // Object compares equal to null.
                if (t != null && t.isActiveAndEnabled) { Console.WriteLine("  " + t.name + ": " + t.text); }
            }
        }
    }

    private static void Title()
    {
        Common();
        GameObject start = new GameObject("StartScreen");
        StartScreen screen = start.AddComponent<StartScreen>();
        screen.nextScene = "Infinity";
        screen.startText = Label("StartText", start);
        screen.startButton = Child("StartButton", start).AddComponent<Button>();
        screen.settingsMenu = new GameObject("SettingsMenu");
        Settings settings = screen.settingsMenu.AddComponent<Settings>();
        settings.musicSlider = Child("MusicSlider", screen.settingsMenu).AddComponent<Slider>();
        settings.sfxSlider = Child("SFXSlider", screen.settingsMenu).AddComponent<Slider>();
        settings.autoSprintEnabledText = Label("AutoSprint", screen.settingsMenu);
        screen.controlsScreen = new GameObject("ControlsScreen");
        // Made with a RectTransform, which takes the place of the plain Transform.
        screen.creditsMenu = new GameObject("CreditsMenu", typeof(RectTransform));
        screen.creditsMenu.AddComponent<Scroller>().bounds = new Vector2(1f, 0f);
    }

    private static void Infinity()
    {
        // Set before the scene's scripts start, because Start only runs in the next Step.
        GameManager.gamemode = "infinity";
        Common();
        // The camera found here is the one Common made just above; as its child, the loader moves
        // with it.
        GameObject loader = Child("EntityLoader", GameObject.FindWithTag("MainCamera"));
        loader.tag = "EntityLoader";
        Box(loader, 80f, 30f).isTrigger = true;

        GameObject hud = new GameObject("HUD", typeof(Roulette));
        UIManager ui = hud.AddComponent<UIManager>();
        ui.coinCounter = Label("Coins", hud);
        ui.timer = Label("Timer", hud);
        ui.distanceCounter = Label("Distance", hud);
        ui.rouletteLabel = Label("RouletteLabel", hud);
        ui.roulette = Child("Roulette", hud).AddComponent<Image>();
        ui.rouletteItem = Child("RouletteItem", hud).AddComponent<Image>();

        // AudioManager plays only from a set whose game matches GameManager.gamestyle.
        SoundSet set = new SoundSet { game = "SMB", sounds = new Sound[3] };
        string[] names = { "Stomp", "Knock", "Alert" };
        for (int i = 0; i < names.Length; i++) { set.sounds[i] = new Sound { name = names[i], file = new AudioClip(), isSFX = true }; }
        // This must come before the AudioManager's Start, which runs in the next Step and adds one
        // AudioSource for each sound.
        UnityEngine.Object.FindObjectOfType<AudioManager>().soundSets = new[] { set };

        GameObject player = new GameObject("Player", typeof(Rigidbody2D), typeof(PlayerBehavior));
        player.tag = "Player";
        // The 1×1 box at y 0 has its bottom at -0.5, resting on the first segment's ground.
        player.transform.position = new Vector3(3f, 0f, 0f);
        Box(player, 1f, 1f);

        // The level starts with one segment; each makes the next from the two prefabs.
        GameObject goomba = Goomba();
        // A and B point at each other, so after the first segment the level alternates A, B, A,
        // and so on.
        InfiniteModeGeneration a = Segment("SegmentA", goomba), b = Segment("SegmentB", goomba);
        a.nextGeneration = new[] { b.gameObject };
        b.nextGeneration = new[] { a.gameObject };
        GameObject first = new GameObject("Segment");
        first.AddComponent<InfiniteModeGeneration>().length = 30;
        first.GetComponent<InfiniteModeGeneration>().nextGeneration = new[] { a.gameObject };
        // Ground from -20 to 30 is centred at x 5 and is 50 wide, so it covers the player's start
        // at x 3.
        Ground(first, -20f, 30f);
    }

    // What both scenes hold: camera, game state, fader, input method and sounds.
    private static void Common()
    {
        texts.Clear();
        new GameObject("Main Camera").tag = "MainCamera";
        new GameObject("GameManager", typeof(GameManager));
        GameObject fader = new GameObject("SceneFader");
        fader.AddComponent<SceneFader>().image = fader.AddComponent<Image>();
        fader.GetComponent<SceneFader>().fadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        new GameObject("CheckInputMethod", typeof(CheckInputMethod));
        new GameObject("AudioManager", typeof(AudioManager));
    }

    private static InfiniteModeGeneration Segment(string name, GameObject spawn)
    {
        GameObject segment = new GameObject(name);
        InfiniteModeGeneration generation = segment.AddComponent<InfiniteModeGeneration>();
        generation.length = 30;
        Ground(segment, 0f, 30f);
        GameObject spawnerObject = Child("Spawner", segment);
        spawnerObject.transform.localPosition = new Vector3(2f, 0f, 0f);
        Box(spawnerObject, 1f, 1f);
        Spawner spawner = spawnerObject.AddComponent<Spawner>();
        spawner.spawn = spawn;
        spawner.outputDir = Vector3.left;
        spawner.checkPlayer = true;
        // Prefab takes the segment and its children out of the scene, so only copies made from it
        // are live; it is called last, after all the children exist.
        Engine.Prefab(segment);
        return generation;
    }

    private static GameObject Goomba()
    {
        GameObject particle = new GameObject("BonusParticle", typeof(SpriteRenderer));
        // Kept out of the scene as a template for SpawnBonusParticle.
        Engine.Prefab(particle);
        GameObject goomba = new GameObject("Goomba", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Animator));
        goomba.tag = "Entity";
        Box(goomba, 1f, 1f);
        goomba.GetComponent<SpriteRenderer>().sprite = new Sprite();
        goomba.AddComponent<SpawnBonusParticle>().bonusParticle = particle;
        EntityController e = goomba.AddComponent<EntityController>();
        e.entityName = "Goomba";
        e.vel = -3f;
        // Bit 6, which is 64, matches layer 6, the layer Ground puts under every segment.
        e.groundMask = 1 << 6;
        // Back, front and ledge probes, mirrored with the sprite.
        Vector3[] probes = { new Vector3(-0.55f, 0f, 0f), new Vector3(0.55f, 0f, 0f), new Vector3(-0.6f, -0.3f, 0f) };
        e.wallCheck = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            e.wallCheck[i] = Child("WallCheck", goomba).transform;
            e.wallCheck[i].localPosition = probes[i];
        }
        // Prefab goes through the children that exist at call time, so the WallCheck probes must
        // be attached first or they would stay live in the scene.
        Engine.Prefab(goomba);
        return goomba;
    }

    // Solid ground on layer 6 from x0 to x1, its top at y -0.5.
    private static void Ground(GameObject segment, float x0, float x1)
    {
        GameObject ground = Child("Ground", segment);
        ground.layer = 6;
        ground.transform.localPosition = new Vector3((x0 + x1) / 2f, -1f, 0f);
        // For example, x0 0 and x1 30 give a box centred at local x 15 that is 30 wide.
        Box(ground, x1 - x0, 1f);
    }

    private static BoxCollider2D Box(GameObject g, float width, float height)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        // Setting parent keeps the world position, so the child stays at the world origin. Callers
        // set localPosition afterwards to place it relative to the parent.
        child.transform.parent = parent.transform;
        return child;
    }

    private static Text Label(string name, GameObject parent)
    {
        Text text = Child(name, parent).AddComponent<Text>();
        // Registering here is what makes the label show up in Main's output.
        texts.Add(text);
        return text;
    }
}
