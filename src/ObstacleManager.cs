using UnityEngine;

public class ObstacleManager : MonoBehaviour {
    public static ObstacleManager instance { get; internal set; }
    // Use this for initialization
    void Start () {
        instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
