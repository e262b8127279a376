using UnityEngine;

/// <summary>
/// Score row simplifies code a bit.
/// </summary>

public class UIScoreRow : MonoBehaviour
{
    /// <summary>
    /// Holds references only; other code fills these labels in.
    /// </summary>
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel titleLabel;
    public UILabel normalLabel;
    public UILabel hardLabel;
    public UILabel nightmareLabel;
    public UISprite background;
}
