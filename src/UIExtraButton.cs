/*
 * Shows the extra-points purchase button only when the player lacks extra points, purchases are
 * usable, access level is 2 and ability points exceed 5.
 */
#region References
using UnityEngine;
#endregion

public class UIExtraButton : MonoBehaviour
{
    void OnEnable () { OnExtraPointsChanged(); }

    void OnExtraPointsChanged ()
    {
        bool visible = (!PlayerProfile.extraPoints && IAP.isUsable && PlayerProfile.accessLevel == 2 && PlayerProfile.abilityPoints > 5);
        NGUITools.SetActiveChildren(gameObject, visible);
        collider.enabled = visible;
    }

    void OnClick () { if (!PlayerProfile.extraPoints) IAP.BuyExtraPoints(); }
}
