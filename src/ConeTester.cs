/*
 * Each frame, rebuilds a cone at this object's position, pointing at Angle radians, with Radius as
 * its reach.
 */
using UnityEngine;

public class ConeTester : MonoBehaviour
{
    public float Angle = 0f;
    public float Radius;
    public Cone Cone = new Cone();

    void Start()
    {

    }

    void Update()
    {
        this.Cone.position = this.transform.position;
        this.Cone.direction = new Vector2(this.Radius * Mathf.Cos(this.Angle), this.Radius * Mathf.Sin(this.Angle));
    }
}
