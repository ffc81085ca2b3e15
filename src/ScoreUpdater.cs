/*
 * Each frame, shows the static high score or the current score from ScoreKeeper, whichever
 * scoreType selects.
 */
using UnityEngine.UI;

using UnityEngine;

public class ScoreUpdater : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        TextObject = this.gameObject.GetComponent<Text>();
    }

    public ScoreType scoreType;
    private Text TextObject;

    // Update is called once per frame
    void Update()
    {
        if (scoreType == ScoreType.HighScore)
        {
            TextObject.text = string.Empty + ScoreKeeper.HighScore;
        } else
        {
            TextObject.text = string.Empty + ScoreKeeper.CurrentScore;
        }
    }
}
