// Does the Unity engine's part and no more: builds the scenes' objects in code, as the scene files would
// hold them, runs the frames through EngineHost, and takes the mouse as typed lines:
//   press X Y, release X Y   the mouse, in world units (a frame each)
//   wait SECONDS             frames at a fixed 1/60 s
// After each line it prints the texts on screen. It stops at the end of the input, or when a script quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds GameScene, then for each command line feeds a mouse press or release, or a wait, into
/// EngineHost and runs the matching frames. After each handled command it prints every active Text.
/// A scene requested during a frame through EngineHost.sceneToLoad is applied by LoadScene before
/// the next frame runs. LoadScene clears EngineHost and calls the builder looked up in Scenes. The
/// builders create objects with Add and wire their fields directly.
/// </summary>
static class Program
{
    const float Step = 1f / 60;

    static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
    {
        { "GameScene", GameScene },
        { "GameOverScene", GameOverScene }
    };

    static void Main()
    {
        LoadScene("GameScene");
        string line;

        // quit is tested before ReadLine, so once a script quits no further line is consumed; a
        // null line (end of input) also ends the loop.
        while (!EngineHost.quit && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries drops the words that repeated spaces would leave empty; a blank
            // line yields no words and falls to the usage message.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            switch (words.Length > 0 ? words[0] : "")
            {
                case "press":
                    EngineHost.Press(Point(words));
                    // Exactly one frame runs after each press or release, so a press and a release
                    // on consecutive lines always land in different frames.
                    Run(1);
                    break;
                case "release":
                    EngineHost.Release(Point(words));
                    Run(1);
                    break;
                case "wait":
                    // Seconds become whole frames by rounding: wait 0.5 gives 0.5 / (1/60) = 30
                    // frames, and wait 0.005 gives 0.3, which rounds to 0, so no frame runs but
                    // the texts still print.
                    Run((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Step));
                    break;
                default:
                    Console.WriteLine("Type: press X Y, release X Y, or wait SECONDS");
                    // continue skips the text dump, so an unknown command prints only the usage
                    // line.
                    continue;
            }

            foreach (GameObject o in EngineHost.objects)
            {
                Text text = o.GetComponent<Text>();

                // activeInHierarchy also hides objects whose parent is inactive, such as anything
                // under the Prefabs object.
                if (text != null && text.text != null && o.activeInHierarchy)
                {
                    Console.WriteLine("[" + o.name + "] " + text.text);
                }
            }
        }

        // Only a quit from a script prints this; reaching the end of the input ends silently.
        if (EngineHost.quit)
        {
            Console.WriteLine("Quit");
        }
    }

    static Vector2 Point(string[] words)
    {
        // Invariant culture makes "1.5" parse the same whatever the machine's locale.
        return new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
    }

    static void Run(int frames)
    {
        // Stops part way through a long wait as soon as a script quits.
        for (int i = 0; i < frames && !EngineHost.quit; i++)
        {
            EngineHost.Frame(Step);

            if (EngineHost.sceneToLoad != null)
            {
                // Runs between frames, after the frame that asked for it has finished.
                LoadScene(EngineHost.sceneToLoad);
            }
        }
    }

    static void LoadScene(string name)
    {
        // Cleared first, so an unknown name is reported once rather than retried after every
        // frame.
        EngineHost.sceneToLoad = null;

        if (Scenes.TryGetValue(name, out Action build))
        {
            // The old scene's objects are removed only once the name has been found in Scenes.
            EngineHost.Clear();
            Console.WriteLine("Scene: " + name);
            build();
        }
        else
        {
            Console.WriteLine("Error: no scene named " + name);
        }
    }

    static T Add<T>(string name, float x, float y, Transform parent = null) where T : Component
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        // Set after parenting, so the object lands at (x, y) in world space whatever its parent's
        // position; z stays 0.
        o.transform.position = new Vector3(x, y);
        return o.AddComponent<T>();
    }

    // The screen shows x from -9 to 9 and y from -5 to 5; the sea and the boats come from below.
    static void GameScene()
    {
        ObstacleManager rocks = Add<ObstacleManager>("Rocks", 0, 0);
        // The rocks are circular colliders parented under the ObstacleManager; radius sets each
        // one's size.
        Add<Collider2D>("QueenRock", 0, 3, rocks.transform).radius = 0.8f;
        Add<Collider2D>("WestRock", -2.5f, 1.5f, rocks.transform).radius = 0.6f;
        Add<Collider2D>("EastRock", 2.5f, 1.5f, rocks.transform).radius = 0.6f;
        Add<Collider2D>("FarWestRock", -7, -1, rocks.transform).radius = 0.8f;
        Add<Collider2D>("FarEastRock", 7, -1, rocks.transform).radius = 0.8f;

        SirenManager sirens = Add<SirenManager>("SirenManager", 0, 0);
        sirens.Queen = new GameObject("Queen");
        // The Queen sits 0.3 above QueenRock at (0, 3).
        sirens.Queen.transform.position = new Vector3(0, 3.3f);
        sirens.SoulRadius = 4;
        // Each siren sits 0.3 above its side rock at (±2.5, 1.5).
        sirens.sirens.Add(Siren("WestSiren", -2.5f, 1.8f, "SirenSong1"));
        sirens.sirens.Add(Siren("EastSiren", 2.5f, 1.8f, "SirenSong2"));

        Hunger hunger = Add<Hunger>("Satisfaction", 6, 4.5f);
        hunger.gameObject.AddComponent<Text>();
        hunger.MaxHunger = 100;
        hunger.HungerModifier = 4;

        Score score = Add<Score>("Score", -6, 4.5f);
        score.ScoreText = score.gameObject.AddComponent<Text>();
        score.Hunger = hunger;
        score.ScoreTickTime = 0.1f;

        Add<Fish>("Fish", -4, -2).gameObject.AddComponent<SpriteRenderer>();
        Fish swimmer = Add<Fish>("SwimmingFish", 4, -3);
        swimmer.gameObject.AddComponent<SpriteRenderer>();
        swimmer.justRotate = false;

        GameManager game = Add<GameManager>("GameManager", 0, 0);
        game.newWaveTime = 2;
        game.playWaveTime = 20;
        game.boatsPerWave = 2;
        GameObject prefabs = new GameObject("Prefabs");
        // The boats built under this inactive parent stay inactive in hierarchy; GameManager only
        // holds them in its boats list.
        prefabs.SetActive(false);
        game.boats.Add(Boat("Boat", BoatComponent.MovementType.Nearest, prefabs.transform));
        game.boats.Add(Boat("Raft", BoatComponent.MovementType.Average, prefabs.transform));
        // Both spawners stand at y = -6, one unit below the bottom edge of the screen.
        game.boatSpawnLocations.Add(Spawner("WestSpawner", -3, -6, -2.4f, -1.6f));
        game.boatSpawnLocations.Add(Spawner("EastSpawner", 3, -6, -1.5f, -0.7f));
    }

    static Siren Siren(string name, float x, float y, string song)
    {
        Siren siren = Add<Siren>(name, x, y);
        siren.gameObject.AddComponent<Animator>();
        siren.akObj = siren.gameObject;
        // Gives each siren its own event names, e.g. "SirenSong1_Start" and "SirenSong1_Stop",
        // posted on the siren's own object.
        siren.akStart = song + "_Start";
        siren.akStop = song + "_Stop";
        // The cone target is a child placed at the siren's own position.
        siren.coneTarget = Add<Target>(name + "Cone", x, y, siren.transform);
        siren.coneTarget.gameObject.AddComponent<SpriteRenderer>();
        return siren;
    }

    static BoatComponent Boat(string name, BoatComponent.MovementType movementType, Transform prefabs)
    {
        BoatComponent boat = Add<BoatComponent>(name, 0, 0, prefabs);
        boat.gameObject.AddComponent<SpriteRenderer>();
        boat.movementType = movementType;
        boat.speed = 0.03f;
        boat.turnSpeed = 2;
        boat.sinkTime = 2;
        boat.akObj = boat.gameObject;

        // Fills every slot of the sprites array that BoatComponent already holds, so no entry
        // stays null.
        for (int i = 0; i < boat.sprites.Length; i++)
        {
            boat.sprites[i] = new Sprite();
        }

        boat.arrowObj = Add<SpriteRenderer>(name + "Arrow", 0, 0, boat.transform).gameObject;
        // The hull is a separate child carrying BoatPhysics and a collider of radius 0.3.
        Add<BoatPhysics>(name + "Hull", 0, 0, boat.transform).gameObject.AddComponent<Collider2D>().radius = 0.3f;
        return boat;
    }

    static BoatSpawner Spawner(string name, float x, float y, float startSpawnAngle, float endSpawnAngle)
    {
        BoatSpawner spawner = Add<BoatSpawner>(name, x, y);
        spawner.startRadius = 1;
        spawner.minStepRadius = 0.3f;
        spawner.maxStepRadius = 0.8f;
        spawner.startSpawnAngle = startSpawnAngle;
        spawner.endSpawnAngle = endSpawnAngle;
        return spawner;
    }

    static void GameOverScene()
    {
        // LastScore leaves scoreType as it is; HighScore below switches to ScoreType.HighScore.
        Add<ScoreUpdater>("LastScore", 0, 2).gameObject.AddComponent<Text>();
        ScoreUpdater highScore = Add<ScoreUpdater>("HighScore", 0, 1);
        highScore.gameObject.AddComponent<Text>();
        highScore.scoreType = ScoreType.HighScore;
        Button("PlayAgain", -1, "GameScene");
        // Both buttons sit at x = 0, below the score texts at y 2 and 1.
        Button("Quit", -3, "QUITTHEGAME");
    }

    static void Button(string name, float y, string nextScene)
    {
        ButtonScript button = Add<ButtonScript>(name, 0, y);
        button.NextScene = nextScene;
        button.Width = 3;
    }
}
