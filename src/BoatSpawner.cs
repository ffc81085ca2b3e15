/*
 * Picks spawn points for boats on an arc around this object, and draws that arc for debugging.
 * Angles are in radians. Each NextSpawnDetails call pushes the radius outward by a random step, so
 * successive boats start farther away. Every spawn targets the spawner's own position. Reset
 * returns the radius to startRadius.
 */
using UnityEngine;

public class BoatSpawner : MonoBehaviour {
    public float startRadius;
    public float minStepRadius;
    public float maxStepRadius;
    public float startSpawnAngle;
    public float endSpawnAngle;

    /// <summary>
    /// Grows on every spawn; Start and Reset set it back to startRadius.
    /// </summary>
    private float currentRadius;

    // Use this for initialization
    void Start() {
        currentRadius = startRadius;
    }

    public void Reset()
    {
        currentRadius = startRadius;
    }

    // Update is called once per frame
    void Update() {
        // The arc is drawn in 10 equal chords from startSpawnAngle to endSpawnAngle, with two
        // radius lines closing the wedge.
        int NumSegments = 10;
        
        float segmentArc = (endSpawnAngle - startSpawnAngle) / NumSegments;

        Vector2 spawnerPos = transform.position;

        float sX = currentRadius * Mathf.Cos(startSpawnAngle) + spawnerPos.x;
        float sY = currentRadius * Mathf.Sin(startSpawnAngle) + spawnerPos.y;
        float eX = currentRadius * Mathf.Cos(endSpawnAngle) + spawnerPos.x;
        float eY = currentRadius * Mathf.Sin(endSpawnAngle) + spawnerPos.y;
        for (int i = 0; i < NumSegments; i++) {
            float psX = currentRadius * Mathf.Cos(i * segmentArc + startSpawnAngle) + spawnerPos.x;
            float psY = currentRadius * Mathf.Sin(i * segmentArc + startSpawnAngle) + spawnerPos.y;
            float peX = currentRadius * Mathf.Cos((i+1) * segmentArc + startSpawnAngle) + spawnerPos.x;
            float peY = currentRadius * Mathf.Sin((i+1) * segmentArc + startSpawnAngle) + spawnerPos.y;

            Debug.DrawLine(new Vector3(psX, psY), new Vector3(peX, peY), Color.green);
        }

        Debug.DrawLine(spawnerPos, new Vector3(sX, sY), Color.green);
        Debug.DrawLine(spawnerPos, new Vector3(eX, eY), Color.green);
    }

    public SpawnDetails NextSpawnDetails()
    {
		Vector2 spawnPos = transform.position;
        // The radius grows before it is used, so even the first spawn lies at startRadius plus a
        // step between minStepRadius and maxStepRadius.
        float step = Random.Range(minStepRadius, maxStepRadius);
        float angle = Random.Range(startSpawnAngle, endSpawnAngle);
        currentRadius += step;

        float xPos = Mathf.Cos(angle) * currentRadius + spawnPos.x;
        float yPos = Mathf.Sin(angle) * currentRadius + spawnPos.y;

        return new SpawnDetails
        {
            SpawnPosition = new Vector2(xPos, yPos),
            TargetLocation = new Vector2(spawnPos.x, spawnPos.y)
        };
    }

    public class SpawnDetails
    {
        public Vector2 SpawnPosition;
        public Vector2 TargetLocation;
    }
}
