/*
 * Lets the player aim a siren with the left mouse button. A press picks the nearest siren within
 * selectionRadius of the cursor. The release builds a cone from that siren toward the release
 * point and starts it singing for the siren's song length. GetActiveSirenCones gathers the cones
 * of activated sirens plus every ConeTester's cone. Start publishes the component through the
 * static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class SirenManager : MonoBehaviour
{
    public static SirenManager instance { get; internal set; }
    public GameObject Queen;
    public float SoulRadius = 5f;
    public float selectionRadius = 1f;
    public List<Siren> sirens = new List<Siren>();
    public List<ConeTester> coneTesters = new List<ConeTester>();

    private Siren selectedSiren;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        if (Input.GetMouseButtonDown(0))
        {
            selectedSiren = null;
            // Starting at selectionRadius means a siren farther than 1 unit is never picked;
            // because the test is <=, a tie goes to the later siren in the list.
            float nearestDist = selectionRadius;

            foreach (Siren siren in sirens)
            {
                float dist = Vector2.Distance(siren.transform.position, mousePos);

                if (dist <= nearestDist)
                {
                    nearestDist = dist;
                    selectedSiren = siren;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0) && selectedSiren != null)
        {
            Cone cone = new Cone();
            cone.position = selectedSiren.transform.position;
            // The vector's length is the cone's reach: a release 3 units from the siren gives a
            // reach of 3.
            cone.direction = mousePos - cone.position;
            cone.innerAngleRad = Mathf.PI / 180 * selectedSiren.coneInnerAngleDeg;

            selectedSiren.StartSinging(cone, selectedSiren.sirenSongLength);
            // Cleared so a later release without a new press starts nothing.
            selectedSiren = null;
        }
    }

    public Cone[] GetActiveSirenCones()
    {
        List<Cone> cones = new List<Cone>();

        foreach (Siren siren in sirens)
        {
            if (siren.activated)
            {
                cones.Add(siren.cone);
            }
        }

        foreach (ConeTester tester in coneTesters)
        {
            cones.Add(tester.Cone);
        }

        return cones.ToArray();
    }
}
