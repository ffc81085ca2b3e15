/*
 * Moves one boat each frame and sinks it after a crash. While a spawn target is set, the boat
 * heads for it; once within half a unit it steers by the sirens' cones instead, or toward the
 * nearest obstacle when no cone covers it. The boat turns gradually and then moves a fixed step.
 * Its sprite follows its heading, and an arrow marks it when it is low on screen. After
 * doCollision marks the boat dead, DoSinking shrinks and fades it over sinkTime seconds. The crash
 * also awards souls that fall off with distance from the queen, and it tells Score that a death
 * happened.
 */
using UnityEngine;

public class BoatComponent : MonoBehaviour
{
    public Vector2 direction;
    public float turnSpeed;
    public float speed;
    public MovementType movementType;
    public float sinkTime = 5f;
    public string akCrashRockEvent = "BoatCrash_Rock";
    public string akCrashQueenRockEvent = "BoatCrash_QueenRock";
    public bool isBoatAlive = false;
    public int soulCount = 10;
    public GameObject akObj;
    public Sprite[] sprites = new Sprite[9];
    public GameObject arrowObj;

    /// <summary>
    /// Counts down from sinkTime to 0 once the boat is dead, and drives the shrink and fade.
    /// </summary>
    private float sinkTimer;
    /// <summary>
    /// These are unit headings 45 degrees apart, counterclockwise from +x, and they match
    /// sprites[0..7]. Entry 8 is zero and is never chosen by the heading search, so sprites[8]
    /// serves only as the sinking sprite.
    /// </summary>
    private Vector2[] spriteDirection = {
        new Vector2(1,0),
        new Vector2(0.707f, 0.707f),
        new Vector2(0,1),
        new Vector2(-0.707f, 0.707f),
        new Vector2(-1,0),
        new Vector2(-0.707f, -0.707f),
        new Vector2(0,-1),
        new Vector2(0.707f, -0.707f),
        new Vector2(0,0)
    };

    private Vector2 MyPosition
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public BoatSpawner.SpawnDetails SpawnLocation { get; internal set; }

    private SpriteRenderer Renderer;
    private GameObject Parent;
    private BoatPhysics boatPhysics;

    // Use this for initialization
    void Start()
    {
        Renderer = GetComponent<SpriteRenderer>();
        boatPhysics = GetComponentInChildren<BoatPhysics>();
        sinkTimer = sinkTime;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateBoatPosition();
        DoSinking();
    }

    private void UpdateBoatPosition()
    {
        if (!isBoatAlive)
        {
            return;
        }

        // The default value has a zero direction and SirenCount 0.
        MovementDetails details = new MovementDetails();

        // The two checks are separate ifs rather than if/else, so a boat that reaches its spawn
        // target in this frame is already steered by sirens in the same frame.
        if (SpawnLocation != null)
        {
            details.Direction = SpawnLocation.TargetLocation - MyPosition;

            if (details.Direction.magnitude < 0.5)
            {
                SpawnLocation = null;
                Debug.Log("Stopping moving to spawn point");
            }

            details.Direction.Normalize();
        }

        // GetAverageDirection and GetNearestDirection replace details completely, so the chosen
        // movementType decides the steering.
        if (SpawnLocation == null)
        {
            Cone[] cones = SirenManager.instance.GetActiveSirenCones();

            switch (movementType)
            {
                case MovementType.Average:
                    details = GetAverageDirection(cones);
                    break;
                case MovementType.Nearest:
                    details = GetNearestDirection(cones);
                    break;
            }

            // When no cone covers the boat, it drifts toward the closest obstacle.
            if (details.SirenCount == 0)
            {
                details.Direction = FindNearestObstacleDirection();
            }
        }

        // Vector2.Angle gives the unsigned gap in degrees, from 0 to 180.
        float angleD = Vector2.Angle(details.Direction, direction);

        // turnSpeed is in degrees per frame. Lerping by turnSpeed/gap rotates roughly turnSpeed
        // degrees; for example, turnSpeed 5 and a 45 degree gap give k = 0.111.
        if (turnSpeed < angleD)
        {
            float k = turnSpeed / angleD;

            direction = Vector2.Lerp(direction, details.Direction.normalized, k).normalized;
        }

        // speed is distance per frame, applied along the normalised heading.
        MyPosition = MyPosition + direction.normalized * speed;

        Debug.DrawLine(MyPosition, MyPosition + direction * 20, Color.red);

        // Change boat sprite based on direction
        float maxSimilarity = 0f;
        int spriteIndex = 0;

        // This picks the sprite whose heading has the largest positive dot product with direction.
        // For example, a direction of (0.6, 0.8) scores 0.99 for entry 1 and 0.8 for entry 2, so
        // entry 1 is used. If no dot product is positive, index 0 remains.
        for (int i = 0; i < 8; i++) {
            float similarity = Vector2.Dot(spriteDirection[i], direction);

            if (similarity > maxSimilarity) {
                maxSimilarity = similarity;
                spriteIndex = i;
            }
        }

        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        renderer.sprite = sprites[spriteIndex];

        // Below y = -5.5 the arrow is pinned at y = -5 under the boat and rotated -π/2 radians
        // around z.
        if (this.transform.position.y > -5.5f) {
            arrowObj.SetActive(false);
        }
        else {
            arrowObj.transform.position = new Vector3(this.transform.position.x, -5f, 0);
            arrowObj.transform.rotation = Quaternion.EulerRotation(new Vector3(0, 0, -Mathf.PI / 2));
            arrowObj.SetActive(true);
        }
    }

    private void DoSinking()
    {
        // Alpha is reset to 1 every frame, so a live boat stays opaque.
        Color newColor = Renderer.color;
        newColor.a = 1f;

        if (!isBoatAlive)
        {
			float tempScale = .0f;
            sinkTimer -= Time.deltaTime;

            if (sinkTimer < 0f)
            {
                sinkTimer = 0f;
            }

            // The check guards against division by zero; with sinkTime 0 the boat vanishes at
            // once. With sinkTime 5, two seconds after death the scale and alpha are 3/5 = 0.6.
            if (sinkTime != 0f)
            {
                tempScale = sinkTimer / sinkTime;
            }

            // The two-argument Vector3 leaves z at 0.
            boatPhysics.transform.localScale = new Vector3(tempScale, tempScale);
            newColor.a = tempScale;

            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            renderer.sprite = sprites[8];
            arrowObj.SetActive(false);
        }

        Renderer.color = newColor;
    }

    public void doCollision()
    {
        // Only the first hit on a live boat scores; later calls just log.
        if (isBoatAlive)
        {
            sinkTimer = sinkTime;
            isBoatAlive = false;

            /* Determine if the boat died on the queen's territory. If so, give more points! */
            float distance = Vector2.Distance(SirenManager.instance.Queen.transform.position, MyPosition);

			Debug.Log ("Death distance: " + distance);

            if (distance <= SirenManager.instance.SoulRadius)
            {
                // The angle runs from 0 at the queen to π/2 at SoulRadius, so cos*0.5+0.5 falls
                // from 1 to 0.5. With soulCount 10 at half the radius: cos(π/4) = 0.707, giving
                // 8.54, which rounds up to 9. At the edge the boat gives 5.
                float angle = (Mathf.PI / 2) * distance / SirenManager.instance.SoulRadius;

                // This local hides the soulCount field; the field itself is not changed.
                int soulCount = Mathf.CeilToInt(this.soulCount * (Mathf.Cos(angle) * 0.5f + 0.5f));

                Score.instance.AddSouls(soulCount);

                AkSoundEngine.PostEvent(akCrashQueenRockEvent, akObj);
            }
            else
                AkSoundEngine.PostEvent(akCrashRockEvent, akObj);

            // Score forwards this call to Hunger, which starts draining from the first death on.
            Score.instance.DeathOccured();
        }

        Debug.Log("WE NO BOAT WELL");
    }

    private struct MovementDetails
    {
        public Vector2 Direction;
        /// <summary>
        /// Gives the number of cones that cover the boat; 0 means no siren influence.
        /// </summary>
        public int SirenCount;

        public MovementDetails(Vector2 dir, int count)
        {
            Direction = dir;
            SirenCount = count;
        }
    }

    public enum MovementType
    {
        Nearest,
        Average
    }

    /// <summary>
    /// Among the cones that cover the boat, this returns the vector to the closest cone's origin,
    /// and the count of covering cones. If none is close enough, it returns the current heading.
    /// </summary>
    private MovementDetails GetNearestDirection(Cone[] cones)
    {
        if (cones.Length == 0)
        {
            return new MovementDetails(this.direction, 0);
        }

        Cone nearestCone = null;
        Vector2 nearestDir = direction;
        float nearestDist = 10000000000f;
        int coneCount = 0;

        foreach (Cone cone in cones)
        {
            if (ConeWeight(cone) != 0)
            {
                coneCount++;

                Vector2 dir = cone.position - MyPosition;
                float dist = dir.magnitude;

                if (dist < nearestDist && dist < cone.direction.magnitude)
                {
                    nearestDist = dist;
                    nearestDir = dir;
                    nearestCone = cone;
                }
            }
        }

        if (nearestCone != null)
        {
            Debug.DrawLine(MyPosition, nearestCone.position, Color.yellow);
        }

        return new MovementDetails(nearestDir, coneCount);
    }

    /// <summary>
    /// Sums the vectors from the boat to each covering cone's origin, since weights are only 0 or
    /// 1. The sum is not normalised here; the turn step normalises it.
    /// </summary>
    private MovementDetails GetAverageDirection(Cone[] cones)
    {
        if (cones.Length == 0)
        {
            return new MovementDetails(this.direction, 0);
        }

        Vector2 sum = new Vector2();
        int coneCount = 0;

        foreach (Cone cone in cones)
        {
            float weight = this.ConeWeight(cone);
            Debug.Log(weight);

            if (weight > 0.0)
            {
                ++coneCount;
            }

            sum += weight * (cone.position - this.MyPosition);
            cone.DebugDraw();
        }

        return new MovementDetails(sum, coneCount);
    }

    /// <summary>
    /// Returns the vector to the nearest child of the ObstacleManager's transform, or the current
    /// heading if no manager or child is found.
    /// </summary>
    private Vector2 FindNearestObstacleDirection()
    {
        ObstacleManager obs = ObstacleManager.instance;
        bool foundObstacle = false;
        Vector2 dirVec = new Vector2();
        float minDist = 10000000;

        if (obs == null) {
            Debug.Log("No ObstacleManager found");
            return direction;
        }

        foreach (Transform t in obs.transform)
        {
            float dist = Vector2.Distance(t.position, MyPosition);

            if (dist < minDist)
            {
                foundObstacle = true;
                minDist = dist;
                dirVec = (Vector2)t.position - MyPosition;
            }
        }

        if (!foundObstacle) {
            return direction;
        }

        return dirVec;
    }

    /// <summary>
    /// Returns 1 when the boat is within the cone's reach, which is the length of direction, and
    /// within half of innerAngleRad from that direction. Otherwise it returns 0.
    /// </summary>
    private float ConeWeight(Cone cone)
    {
        float dist = Vector2.Distance(cone.position, MyPosition);

        if (cone.direction.magnitude < dist)
        {
            return 0.0f;
        }

        float angle = Mathf.PI / 180 * Vector2.Angle(cone.direction, MyPosition - cone.position);

        if (angle < cone.innerAngleRad / 2)
        {
            return 1.0f;
        }

        return 0.0f;
    }
}
