/*
 * On enable, plays the game-over sound, titles the screen Victory or Defeat, shows the score of
 * the winning or player faction, and in ranked games where experience changed reveals the progress
 * panel after a four-second tween delay.
 */
#region References
using UnityEngine;
#endregion

/// <summary>
/// Script responsible for displaying the victory or defeat messages in the multiplayer game.
/// </summary>

public class UIGameOver : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel scoreLabel;
    public UIPanel progressPanel;

    void OnEnable ()
    {
        if (GamePrefabs.instance != null && GamePrefabs.instance.gameOver != null)
        {
            NGUITools.PlaySound(GamePrefabs.instance.gameOver);
        }

        var fact = GameFaction.winningFaction;

        // Victory needs the player's own faction to be the winner and not defeated; otherwise a
        // player who has a faction sees Defeat with their own score.
        if (fact != null && GameFaction.playerControlled == fact && !fact.hasBeenDefeated)
        {
            titleLabel.color = new Color(0.3f, 1f, 0f, 0f);
            titleLabel.text = Localization.Get("Victory");
        }
        else if (GameFaction.playerControlled != null)
        {
            titleLabel.color = new Color(1f, 0f, 0f, 0f);
            titleLabel.text = Localization.Get("Defeat");
            fact = GameFaction.playerControlled;
        }
        else
        {
            // With no player faction, the title takes the score label's color and the score is
            // hidden.
            titleLabel.color = scoreLabel.color;
            titleLabel.alpha = 0f;
            titleLabel.text = Localization.Get("Defeat");
            fact = null;
        }

        if (fact != null)
        {
            scoreLabel.text = Localization.Get("Score") + ": " + fact.CalculateScore().ToString("N0");
        }
        else
        {
            scoreLabel.enabled = false;
        }

        if (PlayerProfile.ranked && GameFaction.playerControlled != null && PlayerProfile.experience != PlayerProfile.startingExperience)
        {
            progressPanel.alpha = 0f;
            progressPanel.gameObject.SetActive(true);
            foreach (UITweener tw in progressPanel.GetComponents<UITweener>())
            {
                tw.enabled = true;
                tw.delay = 4f;
            }
        }
    }
}
