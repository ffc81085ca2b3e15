using UnityEngine;

[System.Serializable]
public class Cone
{
    public Vector2 position;
    // Its length is the cone's reach.
    public Vector2 direction;
    // The full opening, a siren's default 20 degrees.
    public float innerAngleRad = 20.0f * Mathf.PI / 180;

    public void DebugDraw()
    {
        float angle = Mathf.Atan2(direction.y, direction.x);
        float reach = direction.magnitude;

        for (int side = -1; side <= 1; side += 2)
        {
            float edge = angle + side * innerAngleRad / 2;
            Debug.DrawLine(position, position + new Vector2(Mathf.Cos(edge), Mathf.Sin(edge)) * reach, Color.yellow);
        }
    }
}
