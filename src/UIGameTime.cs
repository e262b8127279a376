/*
 * Each frame shows elapsed game time, or time left until the limit when showRemaining is set, as
 * minutes and seconds. With a nonzero showThreshold the label stays hidden until the seconds drop
 * to the threshold; that first reveal plays a sound and animation and, on the host, closes the
 * channel.
 */
#region References
using UnityEngine;
using TNet;
#endregion

/// <summary>
/// Script displaying the current time in the game as hours and minutes.
/// </summary>

public class UIGameTime : MonoBehaviour
{
    public UILabel label;
    public UISprite background;
    public bool showRemaining = false;
    public int showThreshold = 0;

    int mLast = -1;

    void OnEnable () { if (label == null) label = GetComponent<UILabel>(); Update(); }

    void Update ()
    {
        int seconds = Mathf.FloorToInt(showRemaining ? (GameManager.timeLimit - GameTime.time) : GameTime.time);
        // Clamping keeps the countdown at 0:00 once the limit has passed.
        if (seconds < 0) seconds = 0;
        int minutes = seconds / 60;

        if (showThreshold != 0)
        {
            if (seconds > showThreshold)
            {
                if (label.enabled)
                {
                    label.enabled = false;
                    if (background != null) background.enabled = false;
                }
                return;
            }
            else if (!label.enabled)
            {
                if (GamePrefabs.instance != null && GamePrefabs.instance.notifySound != null)
                {
                    NGUITools.PlaySound(GamePrefabs.instance.notifySound);
                }
                if (TNManager.isHosting) TNManager.CloseChannel();
                label.enabled = true;
                if (background != null) background.enabled = true;
                if (animation != null) animation.Play();
            }
        }

        // The text is rebuilt only when the second changes; e.g. 125 seconds gives 2 minutes and 5
        // seconds, shown as 2:05.
        if (mLast != seconds)
        {
            mLast = seconds;
            seconds -= minutes * 60;
            label.text = minutes + (seconds < 10 ? ":0" : ":") + seconds;
        }
    }
}
