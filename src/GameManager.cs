/*
 * Runs the game as a wave state machine stepped once per frame. A pause precedes each wave. During
 * a timed wave, boat prefabs are cloned at random spawners at a steady interval. An end phase then
 * waits until no spawned boat is alive before starting a larger wave. Each frame first moves boats
 * whose isBoatAlive is false out of the active list, which is how the end phase detects a cleared
 * wave. Sound events mark the game start, each spawn, the end of a wave and the next wave.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour {
    public float newWaveTime = 3f;
    public float playWaveTime = 60f;
    public float endWaveTime = 1f;
    public List<BoatComponent> boats = new List<BoatComponent>();
    public List<BoatSpawner> boatSpawnLocations = new List<BoatSpawner>();
    /// <summary>
    /// Sets the spawn interval as playWaveTime / boatsPerWave; for example, 60 / 2 gives one boat
    /// about every 30 seconds.
    /// </summary>
    public float boatsPerWave = 2f;
    public float boatsPerWaveMultiplier = 1f;
    public float boatsPerWaveAddition = 1f;

    /// <summary>
    /// Starts as INITIAL, the enum's first value, so the first Update begins the game.
    /// </summary>
    private GameState gameState;
    private float timer;
    private int waveCounter = 0;
    private List<BoatComponent> activeBoats = new List<BoatComponent>();
    private List<BoatComponent> inactiveBoats = new List<BoatComponent>();
    private float boatSpawnTimer;
    public string akNextWave = "NextWave";
    public string akFogHorn = "Foghorn";
    public string akThunder = "Thunder";

    private enum GameState {
        INITIAL,
        NEW_WAVE,
        PLAY_WAVE,
        END_WAVE,
        GAME_OVER
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Both timers count down every frame, whatever the state.
        timer -= Time.deltaTime;
        boatSpawnTimer -= Time.deltaTime;

        int i = 0;

        // The index advances only when nothing is removed, because RemoveAt shifts the next boat
        // into slot i.
        while (i < activeBoats.Count)
        {
            if (!activeBoats[i].isBoatAlive)
            {
                Debug.Log("Boat became inactive.");
                inactiveBoats.Add(activeBoats[i]);
                activeBoats.RemoveAt(i);
            } else
            {
                i++;
            }
        }

        switch (gameState) {
            case GameState.INITIAL:
                AkSoundEngine.PostEvent("StartGame", gameObject);
                Debug.Log("GameManager: NEW_WAVE");
                gameState = GameState.NEW_WAVE;
                timer = newWaveTime;
                waveCounter++;
                break;
            case GameState.NEW_WAVE:
                if (timer < 0f) {
                    Debug.Log("GameManager: PLAY_WAVE");
                    gameState = GameState.PLAY_WAVE;
                    timer = playWaveTime;
                    // A zero timer goes negative on the next frame, so the first boat of a wave
                    // spawns immediately.
                    boatSpawnTimer = 0f;
                }
                break;
            case GameState.PLAY_WAVE:
                if (boatSpawnTimer < 0f) {
                    // Adds the interval instead of resetting it, so frame-time overshoot carries
                    // over and spacing does not drift. The interval is used up even when a spawn
                    // fails below.
                    boatSpawnTimer += playWaveTime / boatsPerWave;

                    if (boatSpawnLocations.Count > 0)
                    {
                        if (boats.Count > 0)
                        {
                            Debug.Log("Spawning new boat");
                            var boatIndex = Random.Range(0, boats.Count);
                            var locationIndex = Random.Range(0, boatSpawnLocations.Count);

                            BoatComponent tBoat = boats[boatIndex];
                            BoatSpawner spawner = boatSpawnLocations[locationIndex];

                            GameObject boat = GameObject.Instantiate(tBoat.gameObject);
                            // Parenting to the manager makes the localPosition below relative to
                            // the manager.
                            boat.transform.parent = gameObject.transform;

                            BoatSpawner.SpawnDetails spawnDetails = spawner.NextSpawnDetails();

                            boat.transform.localPosition = spawnDetails.SpawnPosition;

                            boat.GetComponent<BoatComponent>().SpawnLocation = spawnDetails;

                            // A unit vector from the spawn point toward the spawner's target.
                            boat.GetComponent<BoatComponent>().direction = (spawnDetails.TargetLocation - spawnDetails.SpawnPosition).normalized;

							// Spawn boat in Alive state first
							BoatComponent script = boat.GetComponent<BoatComponent>();
							// Marks the boat alive before it joins activeBoats so the next sweep
							// does not retire it at once.
							script.isBoatAlive = true;

                            // Foghorn Sound Event
                            AkSoundEngine.PostEvent(akFogHorn, script.akObj);

                            activeBoats.Add(script);
						} else
                        {
                            Debug.LogError("No boat prefabs to spawn!");
                        }
                    } else
                    {
                        Debug.LogError("No boat spawn locations!");
                    }
                }
                // Checked after any spawn in the same frame.
                if (timer < 0.0f) {
                    Debug.Log("GameManager: END_WAVE");
                    gameState = GameState.END_WAVE;
                    timer = endWaveTime;

                    // Thunder Sound Event
                    AkSoundEngine.PostEvent(akThunder, gameObject);
                }
                break;
            case GameState.END_WAVE:
                // Boats still alive from the wave keep the game in END_WAVE after the timer runs
                // out.
                if (activeBoats.Count == 0 && timer < 0.0f) {
                    Debug.Log("GameManager: NEW_WAVE");
                    gameState = GameState.NEW_WAVE;
                    timer = newWaveTime;
                    waveCounter++;

                    // Multiplies first, then adds; with multiplier 1 and addition 1, the counts go
                    // 2, 3, 4, and the interval for 3 boats in a 60 second wave is 20 seconds.
                    boatsPerWave *= boatsPerWaveMultiplier;
                    boatsPerWave += boatsPerWaveAddition;

                    // Next Wave Sound Event
                    AkSoundEngine.PostEvent(akNextWave, gameObject);
                }
                break;
            case GameState.GAME_OVER:
                break;
        }
	}
}
