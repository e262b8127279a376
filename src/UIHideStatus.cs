/*
 * Hides the status display through UIStatus.Hide when this object is clicked.
 */
#region References
using UnityEngine;
#endregion

public class UIHideStatus : MonoBehaviour
{
    void OnClick () { UIStatus.Hide(); }
}
