/*
 * One faction button: Start keeps the original background color, clicking takes control of the
 * faction when it can be joined, and each frame the background turns grey while joining is not
 * allowed.
 */
#region References
using UnityEngine;
#endregion

/// <summary>
/// Script representing a single faction choice.
/// </summary>

public class UIFactionChoice : MonoBehaviour
{
    public GameFaction faction;
    public UISprite background;
    public UILabel label;

    Color mColor;

    void Start () { mColor = background.color; }

    void OnClick ()
    {
        if (faction.canJoinFaction)
        {
            faction.AssumeControl();
            UICamera.selectedObject = null;
        }
    }

    void Update () { background.color = faction.canJoinFaction ? mColor : Color.grey; }
}
