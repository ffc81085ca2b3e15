/*
 * Tracks the queen's hunger, which drains at HungerModifier per second after the first boat death,
 * and loads GameOverScene at zero. Before that scene loads, it saves the high score. Feeding adds
 * souls up to MaxHunger.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hunger : MonoBehaviour
{
    // Use this for initialization
    bool FirstDeath;
    void Start()
    {
        CurrentHunger = MaxHunger;
        TextObject = this.GetComponent<Text>();
    }

    public float HungerModifier = 0.001f;

    public float MaxHunger;
    public float CurrentHunger;

    private Text TextObject;

    // Update is called once per frame
    void Update()
    {
        // The drain stays off until DeathOccured is called.
        if (FirstDeath)
        {
            CurrentHunger -= Time.deltaTime * HungerModifier;
            if (CurrentHunger <= 0)
            {
                Debug.Log("OH NO WE DED");
                if (ScoreKeeper.CurrentScore > ScoreKeeper.HighScore)
                {
                    ScoreKeeper.HighScore = ScoreKeeper.CurrentScore;
                }
                UnityEngine.SceneManagement.SceneManager.LoadScene("GameOverScene");
            }
        }
        // A full meter reads 95%; for example, MaxHunger 100 with 40 left shows 38%.
        float SatisfactionPercentage = (CurrentHunger / MaxHunger) * 95;
        TextObject.text = string.Format("Satisfaction: {0:0}%", SatisfactionPercentage);
    }

    public void Feed(float souls)
    {
        CurrentHunger += souls;
        if (CurrentHunger > MaxHunger)
        {
            CurrentHunger = MaxHunger;
        }
    }

    public void DeathOccured()
    {
        FirstDeath = true;
    }
}
