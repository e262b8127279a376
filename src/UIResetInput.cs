using UnityEngine;
using TNet;

/// <summary>
/// Very simple functionality, but necessary to have the ability to reset the input field.
/// </summary>

public class UIResetInput : MonoBehaviour
{
    public UIInput input;

    /// <summary>
    /// Must be assigned in the inspector; a click with no input set throws.
    /// </summary>
    void OnClick () { input.value = string.Empty; }
}
