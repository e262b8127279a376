/*
 * Update counts frames, skipping any while time scale is at or below 0.01, and each second a
 * coroutine writes the count to the label and resets it; clicking toggles the label.
 */
#region References
using UnityEngine;
using System.Collections;
#endregion

/// <summary>
/// Display the frames per second.
/// </summary>

public class UIFPS : MonoBehaviour
{
    public UILabel lbl;
    int mFrames = 0;

    void Start ()
    {
        StartCoroutine(UpdateFPS());
    }

    IEnumerator UpdateFPS ()
    {
        for (;;)
        {
            yield return new WaitForSeconds(1f);
            if (lbl.enabled) lbl.text = mFrames.ToString();
            mFrames = 0;
        }
    }

    void Update ()
    {
        if (Time.timeScale > 0.01f) ++mFrames;
    }

    void OnClick ()
    {
        lbl.enabled = !lbl.enabled;
    }
}
