/*
 * Fills the arcade results panel's three labels with the final score, kill count and best streak.
 * Any label left unassigned in the Inspector is skipped.
 */
using UnityEngine;

[AddComponentMenu("GameUI/ArcadeCompleteController")]
public class ArcadeCompleteController : MonoBehaviour
{
	public UIImageButton doneButton;

    public UILabel scoreLabel;
    public UILabel killsLabel;
    public UILabel bestStreakLabel;

    public void UpdateScore(int score, int kills, int bestStreak)
    {
        if (scoreLabel) scoreLabel.text = "Score: " + score.ToString();
        if (killsLabel) killsLabel.text = "Kills: " + kills.ToString();
        if (bestStreakLabel) bestStreakLabel.text = "Best streak: " + bestStreak.ToString();
    }
}
