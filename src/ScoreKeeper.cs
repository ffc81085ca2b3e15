using UnityEngine;

public class ScoreKeeper : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public static int CurrentScore;
    public static int HighScore = 1;
}
