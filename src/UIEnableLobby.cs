/*
 * On click, enables the LAN or Internet lobby manager according to the chosen type; any other
 * type, including Single, disables all lobbies instead.
 */
#region References
using UnityEngine;
#endregion

/// <summary>
/// Re-enable the GameObject with the specified lobby.
/// </summary>

public class UIEnableLobby : MonoBehaviour
{
    public enum GameType
    {
        Single,
        Internet,
        LAN,
    }

    public GameType type;

    void OnClick ()
    {
        if (type == GameType.LAN)
        {
            LobbyManagers.EnableLAN();
        }
        else if (type == GameType.Internet)
        {
            LobbyManagers.EnableInternet();
        }
        else
        {
            LobbyManagers.DisableAll();
        }
    }
}
