#region References
using UnityEngine;
#endregion

/// <summary>
/// Disconnects from the game when clicked.
/// </summary>

public class UIDisconnectOnClick : MonoBehaviour
{
    /// <summary>
    /// NGUI sends OnClick here when clicked; this disconnects from the server.
    /// </summary>
    void OnClick () { TNManager.Disconnect(); }
}
