using UnityEngine;

// The on-screen highlight of a siren's cone: a sprite with its tip at the siren, one unit long and one wide.
public class Target : MonoBehaviour
{
    public float highlightRadius;
    public Vector2 direction;
    public float innerAngleRad;
    public float alpha;

    private SpriteRenderer Renderer;

    // Use this for initialization
    void Start()
    {
        Renderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Color newColor = Renderer.color;
        newColor.a = alpha;
        Renderer.color = newColor;

        transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg));
        // The sprite is 1 by 1, so x stretches it to the radius and y to the width at the far end:
        // radius 6 at 20° gives 2·6·tan(10°) ≈ 2.12.
        transform.localScale = new Vector3(highlightRadius, 2 * highlightRadius * Mathf.Tan(innerAngleRad / 2), 1);
    }
}
