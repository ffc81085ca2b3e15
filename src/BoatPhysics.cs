using UnityEngine;

public class BoatPhysics : MonoBehaviour
{
    BoatComponent boatComponent;

    // Use this for initialization
    void Start()
    {
        boatComponent = this.transform.parent.gameObject.GetComponent<BoatComponent>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        boatComponent.doCollision();
    }
}
