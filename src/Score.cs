/*
 * Keeps the soul score, and counts its display up toward the real total. Each AddSouls call adds
 * to the total, copies it into ScoreKeeper.CurrentScore and feeds Hunger the same amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Other scripts reach this score through instance, so it must exist before any boat
        // crashes.
        instance = this;
        ScoreTickTimer = ScoreTickTime;
        CurrentScoreDisplay = 0;
        TotalScore = 0;

        ScoreKeeper.CurrentScore = TotalScore;
    }

    public int CurrentScoreDisplay;
    public int TotalScore;
    private float ScoreTickTimer;
    public float ScoreTickTime = 0.5f;
    public Text ScoreText;
    public string ScoreDisplayName = "Souls Devoured";
    public static Score instance { get; private set; }
    public Hunger Hunger;

    // Update is called once per frame
    void Update()
    {
        // The display rises by one every ScoreTickTime seconds; at 0.5 s, nine new souls take 4.5
        // s to show.
        if (CurrentScoreDisplay < TotalScore)
        {
            ScoreTickTimer -= Time.deltaTime;
            if (ScoreTickTimer <= 0)
            {
                ScoreTickTimer += ScoreTickTime;
                CurrentScoreDisplay++;
            }
        }
        ScoreText.text = string.Format("{1}: {0}", CurrentScoreDisplay,ScoreDisplayName);
    }

    public void AddSouls(int souls)
    {
        Debug.Log("Gained them souls: " + souls);
        TotalScore += souls;
        ScoreKeeper.CurrentScore = TotalScore;
        Hunger.Feed(souls);
    }

    public void DeathOccured()
    {
        Hunger.DeathOccured();
    }
}
