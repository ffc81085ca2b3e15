/*
 * Animates a sprite in one of two ways: it either spins in place or travels a looping path around
 * its starting point while facing its direction of travel. Either way, its transparency pulses.
 * Start offsets the phases at random and scales both rates by 0.8 to 1.2, so copies drift out of
 * step.
 */
using UnityEngine;

public class Fish : MonoBehaviour
{
    private float rotation;
    private float alpha;
    private Vector3 basePosition;

    public bool justRotate = true;

    public float rotateRate = 0.1f;
    public float alphaRate = 1;
    public float baseAlpha = 0.2f;

    // Use this for initialization
    void Start()
    {
        rotation = Random.Range(0f, 100f);
        alpha = Random.Range(0f, 100f);
        rotateRate *= Random.Range(0.8f, 1.2f);
        alphaRate *= Random.Range(0.8f, 1.2f);
        // Captured once; the path offsets in Update are relative to this point.
        basePosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        rotation += Time.deltaTime * rotateRate;
        alpha += Time.deltaTime * alphaRate;

        if (justRotate)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));
        
        } else
        {
            Vector3 lastFramePosition = transform.position;
            // Uses different frequencies on x (0.5) and y (0.9) with amplitudes 4 and 2, so the
            // path loops rather than tracing a plain ellipse.
            transform.position = basePosition + new Vector3(Mathf.Cos(rotation * 0.5f) * 4f, Mathf.Sin(rotation * 0.9f) * 2f, 0);
            Vector3 delta = transform.position - lastFramePosition;
            // Takes the heading from this frame's movement; subtracting 90 degrees turns the
            // sprite's local up axis toward that heading.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - 90f));
        }

        // A zero or negative alphaRate leaves the sprite colour untouched.
        if (alphaRate > 0)
        {
            SpriteRenderer Renderer = GetComponent<SpriteRenderer>();
            // Alpha swings between 0 and baseAlpha, for example 0 to 0.2.
            Renderer.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(alpha)) * baseAlpha);
        }


    }
}
