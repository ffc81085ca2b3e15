/*
 * xUnit tests that play the game's scripts frame by frame through EngineHost. Each test builds its
 * objects with the helpers, then advances time with Run or Click, then checks fields, transforms,
 * Text contents and the Console output that log captures. Debug.Log, Animator.Play and
 * AkSoundEngine.PostEvent all write to the Console, so sounds and animations are checked as lines
 * in log. Parallel runs are switched off because EngineHost, Input, Time and the Console are
 * process-wide statics that each test resets in the constructor.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the few objects it needs as a scene would, and EngineHost runs the frames.
public class GameTests
{
    /// <summary>
    /// Run turns seconds into a frame count by this step: Run(0.5f) gives 30 frames and Run(Step)
    /// exactly one.
    /// </summary>
    const float Step = 1f / 60;
    /// <summary>
    /// Every line printed through the Console during a test lands here, because the constructor
    /// points Console output at this writer.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        EngineHost.Clear();
        // Clear leaves quit alone, so it is reset here or a quit from an earlier test would carry
        // over.
        EngineHost.quit = false;
        Console.SetOut(log);
    }

    static T Add<T>(string name, float x, float y, Transform parent = null) where T : Component
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        // The point is a world position; the parent setter keeps world positions, so the child
        // ends up at (x, y) whatever its parent's position.
        o.transform.position = new Vector3(x, y);
        return o.AddComponent<T>();
    }

    static void Run(float seconds)
    {
        // Rounding keeps float error from losing a frame: 0.9f / Step is about 54 but could fall
        // just short of it, and the comparison against the rounded value gives 54 frames.
        for (int i = 0; i < Math.Round(seconds / Step); i++)
        {
            EngineHost.Frame(Step);
        }
    }

    /// <summary>
    /// Input's down and up flags are cleared at the end of every Frame, so the press is seen only
    /// in the first frame and the release only in the second.
    /// </summary>
    static void Click(float x, float y, float releaseX, float releaseY)
    {
        EngineHost.Press(new Vector2(x, y));
        EngineHost.Frame(Step);
        EngineHost.Release(new Vector2(releaseX, releaseY));
        EngineHost.Frame(Step);
    }

    static BoatComponent Boat(float x, float y, Vector2 direction, BoatComponent.MovementType movementType = BoatComponent.MovementType.Nearest, Transform parent = null)
    {
        BoatComponent boat = Add<BoatComponent>("Boat", x, y, parent);
        boat.gameObject.AddComponent<SpriteRenderer>();
        boat.direction = direction;
        boat.movementType = movementType;
        // Tests compare this against Vector2.Angle, which is in degrees, between the directions of
        // consecutive frames.
        boat.turnSpeed = 2;
        boat.isBoatAlive = true;
        boat.akObj = boat.gameObject;
        boat.sprites = Enumerable.Range(0, 9).Select(i => new Sprite()).ToArray();
        boat.arrowObj = new GameObject("Arrow");
        boat.arrowObj.transform.parent = boat.transform;
        // The hull is a child at the boat's own position; with a 0.3 radius against a rock's 0.5
        // they trigger once their centres are less than 0.8 apart.
        Add<BoatPhysics>("Hull", x, y, boat.transform).gameObject.AddComponent<Collider2D>().radius = 0.3f;
        return boat;
    }

    // A GameManager whose boat template is kept out of play, as a prefab is.
    static GameManager Game(BoatSpawner spawner, float newWaveTime)
    {
        GameManager game = Add<GameManager>("GameManager", 0, 0);
        game.newWaveTime = newWaveTime;
        GameObject prefabs = new GameObject("Prefabs");
        // Frame only runs scripts and colliders on objects active in the hierarchy, so the
        // template boat under this inactive parent neither moves nor collides; only its copies
        // take part.
        prefabs.SetActive(false);
        game.boats.Add(Boat(0, 0, new Vector2(), parent: prefabs.transform));
        game.boatSpawnLocations.Add(spawner);
        return game;
    }

    static SirenManager Sirens(params Vector2[] positions)
    {
        SirenManager manager = Add<SirenManager>("SirenManager", 0, 0);
        manager.Queen = new GameObject("Queen");
        // The wreck test's soul count uses this radius: a wreck more than 4 from the origin, where
        // the Queen stands, gives no souls.
        manager.SoulRadius = 4;

        foreach (Vector2 position in positions)
        {
            Siren siren = Add<Siren>("Siren", position.x, position.y);
            siren.gameObject.AddComponent<Animator>();
            siren.akObj = siren.gameObject;
            // The cone highlight is a child at the siren's position, so it stays on the siren.
            siren.coneTarget = Add<Target>("Cone", position.x, position.y, siren.transform);
            siren.coneTarget.gameObject.AddComponent<SpriteRenderer>();
            manager.sirens.Add(siren);
        }
        return manager;
    }

    static void Rocks(params Vector2[] positions)
    {
        ObstacleManager rocks = Add<ObstacleManager>("Rocks", 0, 0);

        foreach (Vector2 position in positions)
        {
            // Rocks are plain colliders under an ObstacleManager, each 0.5 in radius.
            Add<Collider2D>("Rock", position.x, position.y, rocks.transform).radius = 0.5f;
        }
    }

    static Score Score()
    {
        Hunger hunger = Add<Hunger>("Hunger", 0, 0);
        hunger.gameObject.AddComponent<Text>();
        hunger.MaxHunger = 100;
        Score score = Add<Score>("Score", 0, 0);
        score.ScoreText = score.gameObject.AddComponent<Text>();
        score.Hunger = hunger;
        return score;
    }

    [Fact]
    public void Play_BuildsTheScene_TakesTheMouse_SwapsScenes_AndQuits()
    {
        // Console input for the Play program: each line is one command with its numbers.
        Console.SetIn(new StringReader("wait 1\npress -2.5 1.8\nrelease -3 -8\nwait 90\npress 0 -3\nrelease 0 -3\nwait 1\n"));

        System.Reflection.Assembly.Load("Play").EntryPoint.Invoke(null, null);

        string output = log.ToString();
        Assert.Contains("Animator: Siren_Sing on WestSiren", output);
        Assert.Contains("[Score] Souls Devoured: 0", output);
        Assert.Contains("Scene: GameOverScene", output);
        // The run must end with the Quit line, so nothing is printed after quitting.
        Assert.EndsWith("Quit" + Environment.NewLine, output);
    }

    [Fact]
    public void Waves_GoFromNewToPlayToEnd_AndGrow()
    {
        BoatSpawner spawner = Add<BoatSpawner>("Spawner", 0, -10);
        spawner.minStepRadius = spawner.maxStepRadius = 1;
        GameManager game = Game(spawner, 1);
        game.playWaveTime = 2;
        game.endWaveTime = 0.5f;
        game.boatsPerWaveMultiplier = 2;
        Sirens();

        // 0.9 s is before newWaveTime of 1 s, so the game has started but no wave is playing yet;
        // 0.2 s more puts it past 1 s, when the first boat appears under the GameManager.
        Run(0.9f);
        Assert.Contains("StartGame", log.ToString());
        Assert.DoesNotContain("PLAY_WAVE", log.ToString());
        Run(0.2f);
        Assert.Single(game.transform.Cast<Transform>());
        Run(2);
        string output = log.ToString();
        Assert.True(output.IndexOf("PLAY_WAVE") < output.IndexOf("Foghorn") && output.IndexOf("Foghorn") < output.IndexOf("Thunder"));

        BoatComponent[] boats = game.transform.Cast<Transform>().Select(t => t.GetComponent<BoatComponent>()).ToArray();
        Assert.True(boats.Length >= 2);
        // Each copy must own its own arrow, which shows that Instantiate pointed the copied
        // reference at the copied child instead of at the template's.
        Assert.All(boats, boat => Assert.True(boat.isBoatAlive && boat.arrowObj.transform.parent == boat.transform && boat.arrowObj != game.boats[0].arrowObj));
        Run(1);
        // The wave does not end while any boat is alive, however long it runs; once all are marked
        // dead, one frame is enough.
        Assert.DoesNotContain("NextWave", log.ToString());

        foreach (BoatComponent boat in boats)
        {
            boat.isBoatAlive = false;
        }
        Run(Step);
        Assert.Contains("NextWave", log.ToString());
        Assert.Equal(2 * 2 + 1f, game.boatsPerWave);
    }

    [Fact]
    public void SpawnPoints_StepOutward_WithinTheAngles_AimedAtTheSpawner()
    {
        BoatSpawner spawner = Add<BoatSpawner>("Spawner", 1, 2);
        spawner.startRadius = 3;
        spawner.minStepRadius = 1;
        spawner.maxStepRadius = 2;
        spawner.startSpawnAngle = 0.5f;
        spawner.endSpawnAngle = 1;
        // One frame first so the spawner's Start has run before spawn points are asked for.
        Run(Step);

        float radius = 3;
        for (int i = 0; i < 2; i++)
        {
            BoatSpawner.SpawnDetails details = spawner.NextSpawnDetails();
            Vector2 offset = details.SpawnPosition - details.TargetLocation;
            Assert.Equal(new Vector2(1, 2), details.TargetLocation);
            // Each spawn point is 1 to 2 farther from the target than the one before, starting
            // from startRadius: the first lies between 4 and 5 away, the next 1 to 2 beyond that.
            Assert.InRange(offset.magnitude - radius, 1 - 1E-4f, 2 + 1E-4f);
            Assert.InRange(Mathf.Atan2(offset.y, offset.x), 0.5f - 1E-4f, 1 + 1E-4f);
            radius = offset.magnitude;
        }
    }

    [Fact]
    public void Sailing_ANewBoatGoesToItsSpawnTarget_ThenToTheNearestObstacle_TurningAtMostTurnSpeed()
    {
        Sirens();
        Rocks(new Vector2(6, -6), new Vector2(-9, -6));
        BoatSpawner spawner = Add<BoatSpawner>("Spawner", 0, -6);
        spawner.startRadius = spawner.minStepRadius = spawner.maxStepRadius = 1;
        spawner.startSpawnAngle = spawner.endSpawnAngle = -Mathf.PI / 2;
        GameManager game = Game(spawner, 0);
        game.boats[0].speed = 0.05f;
        Run(3 * Step);
        BoatComponent boat = game.GetComponentInChildren<BoatComponent>();
        // With all radii 1 and the angle −π/2, the first spawn point is 1 + 1 = 2 below the
        // spawner at (0, −6), so y is −8.
        Assert.Equal(-8, boat.transform.position.y, 3);

        for (int frame = 0; frame < 120; frame++)
        {
            Vector2 before = boat.direction;
            EngineHost.Frame(Step);
            // The 0.01 allows for float error in the angle between consecutive directions.
            Assert.True(Vector2.Angle(before, boat.direction) <= boat.turnSpeed + 0.01f);
            Assert.Equal(boat.transform.position.y <= -5.5f, boat.arrowObj.activeSelf);
        }

        Assert.Contains("Stopping moving to spawn point", log.ToString());
        Assert.Same(boat.sprites[0], boat.GetComponent<SpriteRenderer>().sprite);
        // From near (0, −6) the rock at (6, −6) is 6 away and the one at (−9, −6) is 9, so the
        // boat must end up heading for the nearer one.
        Assert.True(Vector2.Angle(new Vector2(6, -6) - (Vector2)boat.transform.position, boat.direction) <= boat.turnSpeed);
    }

    [Fact]
    public void SirenSong_PressOnASiren_ReleaseTowardTheSea_SingsForItsSongLength()
    {
        Siren siren = Sirens(new Vector2(0, 0)).sirens[0];
        Run(Step);

        // A press at (5, 5) is far from the siren and activates nothing; the press at (0.3, 0)
        // below counts as on it.
        Click(5, 5, 0, -6);
        Assert.False(siren.activated);

        Click(0.3f, 0, 0, -6);
        Assert.True(siren.activated);
        // The cone's direction is the release point minus the siren's position, here (0, −6) − (0,
        // 0), so its reach is 6.
        Assert.Equal(new Vector2(0, -6), siren.cone.direction);
        Assert.Equal(20 * Mathf.PI / 180, siren.cone.innerAngleRad, 5);
        Assert.Contains("Animator: Siren_Sing on Siren", log.ToString());
        Assert.Contains("SirenSong1_Start on Siren", log.ToString());

        Run(siren.sirenSongLength);
        Assert.False(siren.activated);
        Assert.Contains("SirenSong1_Stop on Siren", log.ToString());
    }

    [Fact]
    public void ConeHighlight_ShowsTheCone_AndFadesOverTheLastSecond()
    {
        Siren siren = Sirens(new Vector2(0, 0)).sirens[0];
        SpriteRenderer highlight = siren.coneTarget.GetComponent<SpriteRenderer>();
        Click(0, 0, 0, -6);
        Run(Step);

        // The highlight's length is the cone's reach (6) and its angle is atan2(−6, 0) = −90°.
        Assert.Equal(0.5f, highlight.color.a, 2);
        Assert.Equal(6, siren.coneTarget.transform.localScale.x, 3);
        Assert.Equal(-90, siren.coneTarget.transform.rotation.eulerAngles.z, 2);
        Run(siren.sirenSongLength - 0.5f);
        // With half a second of song left, the fade from 0.5 over the last second is halfway, so
        // alpha is about 0.25.
        Assert.Equal(0.25f, highlight.color.a, 1);
        Run(1);
        Assert.Equal(0, highlight.color.a);
    }

    [Theory]
    [InlineData(BoatComponent.MovementType.Nearest, -2, 5)]
    [InlineData(BoatComponent.MovementType.Average, 1, 10)]
    public void Luring_TurnsBoatsInsideActiveCones_TowardTheirSirens(BoatComponent.MovementType movementType, float x, float y)
    {
        // The releases give cone directions of (1, −7.5) − (−2, 0) = (3, −7.5) and (−1.5, −7.5) −
        // (3, 0) = (−4.5, −7.5), both about 8 long.
        Sirens(new Vector2(-2, 0), new Vector2(3, 0));
        Rocks(new Vector2(20, -5));
        BoatComponent lured = Boat(0, -5, new Vector2(0, 1), movementType);
        BoatComponent tooFar = Boat(0, -12, new Vector2(0, 1), movementType);
        BoatComponent beside = Boat(-6, -3, new Vector2(0, 1), movementType);
        Click(-2, 0, 1, -7.5f);
        Click(3, 0, -1.5f, -7.5f);

        Run(1.5f);
        // From (0, −5), Nearest aims at the siren at (−2, 0), that is (−2, 5); Average aims at the
        // mean of (−2, 5) and (3, 5), that is (0.5, 5), the same direction as (1, 10).
        Assert.True(Vector2.Angle(new Vector2(x, y), lured.direction) <= lured.turnSpeed);
        // The boat at (0, −12) is about 12 from either siren, beyond both cones' reach, and the
        // boat at (−6, −3) lies outside both cones, so both keep heading for the rock at (20, −5).
        Assert.True(Vector2.Angle(new Vector2(20, 7), tooFar.direction) <= tooFar.turnSpeed);
        Assert.True(Vector2.Angle(new Vector2(26, -2), beside.direction) <= beside.turnSpeed);
    }

    [Theory]
    [InlineData(2, "BoatCrash_QueenRock")]
    [InlineData(5, "BoatCrash_Rock")]
    public void Wreck_SinksTheBoat_SoulsOnlyNearTheQueen_AndStartsTheHunger(float rockX, string sound)
    {
        Sirens();
        Score score = Score();
        Rocks(new Vector2(rockX, 0));
        BoatComponent boat = Boat(rockX, -1.5f, new Vector2(0, 1));
        boat.speed = 0.05f;
        boat.sinkTime = 2;
        SpriteRenderer renderer = boat.GetComponent<SpriteRenderer>();

        Run(0.5f);
        Assert.False(boat.isBoatAlive);
        Assert.Contains(sound + " on Boat", log.ToString());
        float distance = ((Vector2)boat.transform.position).magnitude;
        // For example, a wreck 2 from the Queen gives ceil(10 × (cos(π/4) / 2 + 0.5)) = ceil(8.54)
        // = 9 souls; one more than 4 away gives 0.
        int souls = distance > 4 ? 0 : Mathf.CeilToInt(10 * (Mathf.Cos(Mathf.PI / 2 * distance / 4) / 2 + 0.5f));
        Assert.Equal(souls, score.TotalScore);
        Run(1);
        Assert.True(score.Hunger.CurrentHunger < 100);

        Assert.Same(boat.sprites[8], renderer.sprite);
        Assert.False(boat.arrowObj.activeSelf);
        Assert.InRange(renderer.color.a, 0.05f, 0.5f);
        // The hull's x scale follows the sprite's alpha, and Collider2D scales its radius by x
        // scale, so the wreck's collider shrinks as it fades.
        Assert.Equal(renderer.color.a, boat.GetComponentInChildren<BoatPhysics>().transform.localScale.x);
        Run(1);
        Assert.Equal(0, renderer.color.a);
    }

    [Fact]
    public void Score_AddsSouls_AndTicksTheShownCountUp()
    {
        Score score = Score();
        score.ScoreTickTime = 0.5f;
        Run(Step);
        score.AddSouls(3);

        Run(0.6f);
        // With a tick every 0.5 s the shown count climbs one soul per tick: 1 after 0.6 s, and all
        // 3 by 2.1 s.
        Assert.Equal("Souls Devoured: 1", score.ScoreText.text);
        Run(1.5f);
        Assert.Equal("Souls Devoured: 3", score.ScoreText.text);
        Assert.Equal(3, ScoreKeeper.CurrentScore);
    }

    [Fact]
    public void Hunger_DrainsAfterTheFirstWreck_SoulsFeedIt_AtZeroTheGameIsOver()
    {
        Hunger hunger = Add<Hunger>("Hunger", 0, 0);
        Text text = hunger.gameObject.AddComponent<Text>();
        hunger.MaxHunger = 10;
        hunger.HungerModifier = 4;
        // ScoreKeeper is static and not cleared by the constructor, so the test sets both scores
        // itself.
        ScoreKeeper.CurrentScore = 7;
        ScoreKeeper.HighScore = 3;

        Run(1);
        Assert.Equal("Satisfaction: 95%", text.text);
        hunger.DeathOccured();
        Run(1);
        Assert.Equal("Satisfaction: 57%", text.text);
        hunger.Feed(100);
        // Feeding more than the maximum leaves hunger at MaxHunger, 10.
        Assert.Equal(10, hunger.CurrentHunger);
        Assert.Null(EngineHost.sceneToLoad);

        Run(2.6f);
        Assert.Equal("GameOverScene", EngineHost.sceneToLoad);
        // Reaching zero replaces the high score 3 with the current score 7.
        Assert.Equal(7, ScoreKeeper.HighScore);
    }

    [Fact]
    public void GameOverScreen_ShowsTheLastScoreOrTheHighScore()
    {
        ScoreKeeper.CurrentScore = 4;
        ScoreKeeper.HighScore = 9;
        Text last = Add<ScoreUpdater>("LastScore", 0, 0).gameObject.AddComponent<Text>();
        ScoreUpdater high = Add<ScoreUpdater>("HighScore", 0, 0);
        // The default scoreType shows the last score; this one is switched to the high score.
        high.scoreType = ScoreType.HighScore;
        Text highText = high.gameObject.AddComponent<Text>();

        Run(Step);
        Assert.Equal("4", last.text);
        Assert.Equal("9", highText.text);
    }

    [Fact]
    public void Buttons_LoadTheirSceneOrQuit_OnlyWhenPressedAndReleasedInside()
    {
        ButtonScript next = Add<ButtonScript>("Next", 0, 0);
        next.NextScene = "GameScene";
        next.Width = 2;
        ButtonScript quit = Add<ButtonScript>("Quit", 0, -3);
        quit.NextScene = "QUITTHEGAME";

        // A press inside the button and a release outside, or the other way round, loads nothing,
        // though the press still plays the click sound.
        Click(0.9f, 0.4f, 5, 5);
        Click(5, 5, 0, 0);
        Assert.Null(EngineHost.sceneToLoad);
        Assert.Contains("Button_Click on Next", log.ToString());

        // A press and a release that are both inside, here either side of the centre within Width
        // 2, load the scene.
        Click(0.9f, 0.4f, -0.9f, -0.4f);
        Assert.Equal("GameScene", EngineHost.sceneToLoad);
        Assert.False(EngineHost.quit);
        // The scene name QUITTHEGAME makes the button quit instead of loading a scene.
        Click(0, -3, 0, -3);
        Assert.True(EngineHost.quit);
    }

    [Fact]
    public void Fish_TurnOrSwimInLoops_AndFade()
    {
        Fish turning = Add<Fish>("Fish", 1, 1);
        Fish swimming = Add<Fish>("Fish", 1, 1);
        swimming.justRotate = false;
        turning.gameObject.AddComponent<SpriteRenderer>();
        swimming.gameObject.AddComponent<SpriteRenderer>();
        Run(Step);
        float turned = turning.transform.rotation.eulerAngles.z;

        Run(1);
        Assert.True(turning.transform.rotation.eulerAngles.z > turned);
        Assert.Equal(new Vector2(1, 1), (Vector2)turning.transform.position);
        Vector2 offset = (Vector2)swimming.transform.position - new Vector2(1, 1);
        // The swimming fish must have moved away from its start, yet stay within 4 in x and 2 in y
        // of it.
        Assert.True(offset.magnitude > 0 && Mathf.Abs(offset.x) <= 4 && Mathf.Abs(offset.y) <= 2);
        Assert.InRange(turning.GetComponent<SpriteRenderer>().color.a, 0, turning.baseAlpha);
    }

    [Fact]
    public void TestCone_LuresBoatsAsASirenDoes()
    {
        SirenManager manager = Sirens();
        ConeTester tester = Add<ConeTester>("ConeTester", 0, 0);
        tester.Angle = -Mathf.PI / 2;
        tester.Radius = 8;
        manager.coneTesters.Add(tester);
        Rocks(new Vector2(20, -5));
        BoatComponent boat = Boat(0, -5, new Vector2(1, 0));

        Run(1.5f);
        // The tester's cone points straight down from the origin with reach 8, so the boat at (0,
        // −5), which would otherwise keep heading for the rock to its right, turns toward the
        // origin.
        Assert.True(Vector2.Angle(new Vector2(0, 1), boat.direction) <= boat.turnSpeed);
    }
}
