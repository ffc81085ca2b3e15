/// <summary>
/// Picks which score a ScoreUpdater shows: the current score or the high score.
/// </summary>
public enum ScoreType
{
    CurrentScore,
    HighScore
}
