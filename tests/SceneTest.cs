/*
 * Base class for the tests. Its constructor resets the engine and the static game state, and its
 * helpers build the objects the tests share. Run turns seconds into 1/60 s steps. The builders
 * make tagged objects with box colliders, and Entity and Projectile add the probes and fields that
 * EntityController reads. Static state carries over between tests, which is why test parallelism
 * is switched off for the assembly.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Small scenes on the engine stand-in, built as the game's scenes would hold them; each test
// starts from an empty one.
public abstract class SceneTest
{
    protected SceneTest()
    {
        // The engine is reset first, then the statics get level-mode defaults. A timer of 100 and
        // a cap of 999 keep tests that are not about the cap away from it.
        Engine.Reset();
        GameManager.gamemode = "level";
        GameManager.allowEntityMovement = true;
        GameManager.timer = 100f;
        GameManager.timerMax = 999f;
        GameManager.coins = 0;
        Settings.sfxVolume = 1f;
        Settings.musicVolume = 1f;
        CheckInputMethod.currentInputMethod = "Keyboard";
    }

    protected static void Run(float seconds)
    {
        // The step count is ceil(seconds × 60 - 0.01): 1/60 gives 1 step, 0.95 gives ceil(56.99) =
        // 57 and 1.05 gives 63. The 0.01 keeps float error such as 60.000004 from adding an extra
        // frame.
        for (int i = 0; i < Mathf.Ceil(seconds * 60f - 0.01f); i++) { Engine.Step(1f / 60f); }
    }

    protected static GameObject Camera(float x = 0f)
    {
        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(x, 0f, 0f);
        return camera;
    }

    protected static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    protected static BoxCollider2D Box(GameObject g, float width = 1f, float height = 1f)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    protected static GameObject Solid(string tag, float x, float y, float width = 1f, float height = 1f)
    {
        GameObject g = new GameObject(tag);
        g.tag = tag;
        g.transform.position = new Vector3(x, y, 0f);
        Box(g, width, height);
        return g;
    }

    // Ground on layer 6, width wide, its top half a unit above y.
    protected static GameObject Ground(float x, float y, float width, float height = 1f)
    {
        GameObject ground = Solid("Ground", x, y, width, height);
        // Layer 6 is the bit that Entity's groundMask, 1 << 6, selects.
        ground.layer = 6;
        return ground;
    }

    protected static GameObject Loader(float width = 200f)
    {
        GameObject loader = Solid("EntityLoader", 0f, 0f, width, 200f);
        // A 200 × 200 trigger at the origin, tagged "EntityLoader", covering the whole test area.
        loader.GetComponent<BoxCollider2D>().isTrigger = true;
        return loader;
    }

    protected static AudioManager Audio()
    {
        string[] names = { "Stomp", "Knock", "Alert" };
        SoundSet set = new SoundSet { game = "SMB", sounds = new Sound[3] };
        // The order Stomp, Knock, Alert matters, because Playing takes these indices.
        for (int i = 0; i < 3; i++) { set.sounds[i] = new Sound { name = names[i], file = new AudioClip(), isSFX = true }; }
        AudioManager audio = new GameObject("Audio").AddComponent<AudioManager>();
        audio.soundSets = new[] { set };
        return audio;
    }

    /// <summary>
    /// Looks only in the first sound set, which Audio makes the only one.
    /// </summary>
    protected static bool Playing(AudioManager audio, int sound) { return audio.soundSets[0].sounds[sound].source.isPlaying; }

    protected static SceneFader Fader()
    {
        GameObject g = new GameObject("Fader");
        SceneFader fader = g.AddComponent<SceneFader>();
        fader.image = g.AddComponent<Image>();
        // A linear curve makes the fade alpha follow elapsed time directly.
        fader.fadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        return fader;
    }

    protected static PlayerBehavior Player(float x, float y, float gravity = 1f)
    {
        GameObject player = Solid("Player", x, y);
        player.AddComponent<Rigidbody2D>().gravityScale = gravity;
        return player.AddComponent<PlayerBehavior>();
    }

    // A walker with back, front and ledge probes, facing left.
    protected static EntityController Entity(string name, float x, float y, float vel = 0f, float gravity = 1f)
    {
        GameObject g = Solid("Entity", x, y);
        g.AddComponent<Rigidbody2D>().gravityScale = gravity;
        g.AddComponent<Animator>();
        g.AddComponent<SpriteRenderer>().sprite = new Sprite();
        EntityController e = g.AddComponent<EntityController>();
        e.entityName = name;
        e.vel = vel;
        e.groundMask = 1 << 6;
        e.metadata = new float[3];
        // Back and front probes at ±0.55, and a ledge probe below and ahead at (-0.6, -0.3), ahead
        // because the entity faces left.
        Vector3[] probes = { new Vector3(-0.55f, 0f, 0f), new Vector3(0.55f, 0f, 0f), new Vector3(-0.6f, -0.3f, 0f) };
        e.wallCheck = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            e.wallCheck[i] = Child("Probe", g).transform;
            e.wallCheck[i].localPosition = probes[i];
        }
        return e;
    }

    // A player projectile: a trigger that refunds its owner while the owner holds power-up 2.
    protected static EntityController Projectile(string name, PlayerBehavior owner, float x, float vel = 0f)
    {
        EntityController e = Entity(name, x, 0f, vel, 0f);
        e.tag = "PlayerProjectile";
        e.GetComponent<BoxCollider2D>().isTrigger = true;
        // references[0] is the owner and metadata[1] holds 2, the power-up value the owner must
        // have for the refund.
        e.references = new[] { owner.gameObject, null };
        e.metadata[1] = 2f;
        return e;
    }

    protected static GameObject Prefab(GameObject g)
    {
        Engine.Prefab(g);
        return g;
    }

    // The ice block an iceball leaves: sized for entities of sprite size (2, 2).
    protected static GameObject IcePrefab()
    {
        GameObject ice = new GameObject("Ice", typeof(Rigidbody2D));
        ice.GetComponent<Rigidbody2D>().gravityScale = 0f;
        Box(ice);
        FrozenEnemy frozen = ice.AddComponent<FrozenEnemy>();
        frozen.enemy = Child("Enemy", ice).AddComponent<SpriteRenderer>();
        frozen.spriteRenderers = new[] { Child("Block", ice).AddComponent<SpriteRenderer>(), Child("Shine", ice).AddComponent<SpriteRenderer>() };
        // One size entry, used for entities whose sprite size is (2, 2).
        frozen.sizes = new[] { new Vector2(2f, 2f) };
        frozen.frozenSprites = new[] { new Sprite() };
        frozen.breakParticles = Prefab(new GameObject("Shards", typeof(SpriteRenderer)));
        return Prefab(ice);
    }
}
