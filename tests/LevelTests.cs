/*
 * Tests two things: the Spawner, which emits copies of a prefab from a solid block at a fixed
 * interval, and the segment chain of infinite mode. The Spawner helper builds ground, an entity
 * loader, a player, and a pipe that emits a Goomba prefab every second toward outputDir with a
 * "Knock" sound. Segment and Level build segments whose prefabs name each other as successors, and
 * At finds a live segment by its x. Segment tests read the static distanceGenerated, powerupSpawn
 * and moonSpawn, so these are set before each scene is built.
 */
using UnityEngine;
using Xunit;

public class LevelTests : SceneTest
{
    /// <summary>
    /// Kept so a test can check the "Knock" sound, index 1 in the set made by Audio, through
    /// Playing.
    /// </summary>
    private AudioManager audio;

    private Spawner Spawner(Vector3 outputDir, float playerX)
    {
        audio = Audio();
        Loader();
        Ground(0f, -1f, 40f);
        Player(playerX, 0f);
        GameObject g = Solid("Pipe", 0f, 0f);
        Spawner spawner = g.AddComponent<Spawner>();
        // The Goomba template walks left at speed 2. It is tagged Entity too, but the empty result
        // at 0.95 s shows that a registered prefab is not counted among the spawned entities.
        spawner.spawn = Prefab(Entity("Goomba", 0f, 0f, -2f).gameObject);
        spawner.interval = 1f;
        spawner.outputDir = outputDir;
        // With checkPlayer set, spawning happens only while the player is on the outputDir side;
        // the player at x = -5 is left of a left-facing pipe, and moving it to x = 5 stops further
        // spawns.
        spawner.checkPlayer = true;
        spawner.sound = "Knock";
        return spawner;
    }

    private static GameObject[] Spawned() { return GameObject.FindGameObjectsWithTag("Entity"); }

    [Fact]
    public void SpawnsEveryIntervalWhileAPlayerIsOnTheOutputSide()
    {
        Spawner(Vector3.left, -5f);
        Run(0.95f);
        Assert.Empty(Spawned());
        Run(0.1f);
        Assert.Single(Spawned());
        // The spawn appears one unit from the pipe along outputDir, at x = -1.
        Assert.Equal(-1f, Spawned()[0].transform.position.x, 0);
        Assert.True(Playing(audio, 1));
        Run(1f);
        Assert.Equal(2, Spawned().Length);
        GameObject.FindWithTag("Player").transform.position = new Vector3(5f, 0f, 0f);
        Run(2f);
        Assert.Equal(2, Spawned().Length);
    }

    [Fact]
    public void SpawnFacingRightIsMirrored()
    {
        // For a right-facing output the spawn is mirrored, with scale.x set to -1, and its
        // velocity of -2 is turned to 2.
        Spawner(Vector3.right, 5f);
        Run(1.05f);
        EntityController e = Spawned()[0].GetComponent<EntityController>();
        Assert.Equal(-1f, e.transform.localScale.x);
        Assert.Equal(2f, e.vel);
    }

    [Fact]
    public void PlayerTouchingItBlocksAndDrainsTwiceAsFast()
    {
        Spawner(Vector3.left, -5f);
        // The player overlaps the pipe's spawn point from 0.8 s to 1.0 s, so no spawn comes at 1
        // s. After the player steps away there is still none at 1.5 s, and one appears by 1.7 s.
        Run(0.8f);
        Transform player = GameObject.FindWithTag("Player").transform;
        player.position = new Vector3(-1f, 0f, 0f);
        Run(0.2f);
        player.position = new Vector3(-5f, 0f, 0f);
        Run(0.5f);
        Assert.Empty(Spawned());
        Run(0.2f);
        Assert.Single(Spawned());
    }

    [Fact]
    public void ChildSlidesOutWithTheSpawnsSpriteThenTheSpawnAppears()
    {
        Spawner spawner = Spawner(Vector3.left, -5f);
        // With a child set, the child stays hidden until the 1 s mark. It then shows with the
        // spawn prefab's sprite, and the real spawn follows about 0.45 s later. After that the
        // child is hidden again and put back at the pipe's position, (0, 0, 0).
        spawner.child = Child("Sliding", spawner.gameObject);
        spawner.child.AddComponent<SpriteRenderer>();
        Run(0.5f);
        Assert.False(spawner.child.activeSelf);
        Run(0.55f);
        Assert.True(spawner.child.activeSelf);
        Assert.Same(spawner.spawn.GetComponent<SpriteRenderer>().sprite, spawner.child.GetComponent<SpriteRenderer>().sprite);
        Assert.Empty(Spawned());
        Run(0.45f);
        Assert.Single(Spawned());
        Assert.False(spawner.child.activeSelf);
        Assert.Equal(Vector3.zero, spawner.child.transform.position);
    }

    // A segment 30 long, its special and difficulty variants as children, the first of each shown.
    private static InfiniteModeGeneration Segment(float x)
    {
        GameObject g = new GameObject("Segment");
        g.tag = "Segment";
        g.transform.position = new Vector3(x, 0f, 0f);
        InfiniteModeGeneration segment = g.AddComponent<InfiniteModeGeneration>();
        segment.length = 30;
        // Each segment has three variants of each kind, with only index 0 active.
        segment.specialGens = new GameObject[3];
        segment.difficultyGens = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            (segment.specialGens[i] = Child("Special", g)).SetActive(i == 0);
            (segment.difficultyGens[i] = Child("Difficulty", g)).SetActive(i == 0);
        }
        return segment;
    }

    // The first segment at 0, and two prefabs that follow each other.
    private static void Level()
    {
        // a and b become prefab templates that alternate as successors, and the third segment at 0
        // is the live starting segment, whose successor is a.
        InfiniteModeGeneration a = Segment(0f), b = Segment(0f);
        a.nextGeneration = new[] { b.gameObject };
        b.nextGeneration = new[] { a.gameObject };
        Prefab(a.gameObject);
        Prefab(b.gameObject);
        Segment(0f).nextGeneration = new[] { a.gameObject };
    }

    private static InfiniteModeGeneration At(float x)
    {
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Segment"))
        {
            // An exact float comparison is enough because segments sit at whole multiples of 30.
            if (g.transform.position.x == x) { return g.GetComponent<InfiniteModeGeneration>(); }
        }
        return null;
    }

    [Fact]
    public void EachSegmentMakesOneSuccessorNearTheCameraAndGoesBehindIt()
    {
        InfiniteModeGeneration.distanceGenerated = 0;
        InfiniteModeGeneration.powerupSpawn = new Vector3(1000f, 100f, 30f);
        InfiniteModeGeneration.moonSpawn = new Vector3(1000f, 200f, 10f);
        GameObject camera = Camera();
        Level();
        // With the camera at 0, segments exist at 0, 30 and 60, and distanceGenerated is 60.
        Run(0.5f);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Segment").Length);
        Assert.Equal(60, InfiniteModeGeneration.distanceGenerated);
        Assert.True(At(60f).specialGens[0].activeSelf && At(60f).difficultyGens[0].activeSelf);
        // With the camera at 81, generation reaches 150 and the segment at 0 is removed, which
        // leaves five segments, from 30 to 150.
        camera.transform.position = new Vector3(81f, 0f, 0f);
        Run(0.5f);
        Assert.Equal(150, InfiniteModeGeneration.distanceGenerated);
        Assert.Null(At(0f));
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Segment").Length);
    }

    [Fact]
    public void PowerupAndMoonVariantsComeOnTheirSchedule()
    {
        InfiniteModeGeneration.distanceGenerated = 0;
        // The power-up is due at x = 0 and the moon at x = 20, so both fall within the first
        // segments generated.
        InfiniteModeGeneration.powerupSpawn = new Vector3(0f, 100f, 30f);
        InfiniteModeGeneration.moonSpawn = new Vector3(20f, 200f, 10f);
        GameObject camera = Camera();
        Level();
        Run(0.1f);
        camera.transform.position = new Vector3(40f, 0f, 0f);
        Run(0.1f);
        Assert.True(At(30f).specialGens[0].activeSelf);
        // The segment at 60 has special variant 1 and the segment at 90 has variant 2; the
        // segments at 30 and 120 keep variant 0.
        Assert.True(At(60f).specialGens[1].activeSelf && !At(60f).specialGens[0].activeSelf);
        Assert.True(At(90f).specialGens[2].activeSelf && !At(90f).specialGens[0].activeSelf);
        Assert.True(At(120f).specialGens[0].activeSelf);
        // Taking the variant moves the schedule on: the power-up goes from (0, 100) to (100, 130),
        // and the moon from (20, 200) to (220, 210).
        Assert.Equal(new Vector3(100f, 130f, 30f), InfiniteModeGeneration.powerupSpawn);
        Assert.Equal(new Vector3(220f, 210f, 10f), InfiniteModeGeneration.moonSpawn);
    }

    [Fact]
    public void FarSegmentsAreHarder()
    {
        Random.InitState(1);
        // Generation starts 100000 units out, and both spawns are pushed to 1e9 so no special
        // variant interferes. The seeded random makes the choice repeatable, and at this distance
        // difficulty variant 0 is not chosen.
        InfiniteModeGeneration.distanceGenerated = 100000;
        InfiniteModeGeneration.powerupSpawn = new Vector3(1e9f, 0f, 0f);
        InfiniteModeGeneration.moonSpawn = new Vector3(1e9f, 0f, 0f);
        Camera(100000f);
        Level();
        Run(1f / 60f);
        InfiniteModeGeneration next = At(30f);
        Assert.False(next.difficultyGens[0].activeSelf);
        Assert.True(next.difficultyGens[1].activeSelf || next.difficultyGens[2].activeSelf);
    }
}
