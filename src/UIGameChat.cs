/*
 * Chat window for a networked game: OnSubmit turns the input into either a slash command (admin,
 * kick, ban, close) or an OnChat remote call sent to everyone, and OnChat formats each incoming
 * line with the sender's name tinted by their faction color. Start destroys the window when not in
 * or joining a channel.
 */
#region References
using UnityEngine;
using TNet;
#endregion

/// <summary>
/// Game-specific chat window.
/// </summary>

[RequireComponent(typeof(TNObject))]
public class UIGameChat : UIChat
{
    public UIInput input;
    public Color textColor = new Color(0.7f, 0.7f, 0.7f, 1f);

    TNObject tno;

    void Start ()
    {
        if (!TNManager.isInChannel && !TNManager.isJoiningChannel)
        {
            Destroy(gameObject);
            return;
        }

        tno = GetComponent<TNObject>();
        UIEventListener.Get(input.gameObject).onSelect = OnSelectInput;
    }

    /// <summary>
    /// Chat fading is allowed only while the input is not selected.
    /// </summary>
    void OnSelectInput (GameObject go, bool isSelected) { allowChatFading = !isSelected; }

    public void OnSubmit ()
    {
        string text = UIInput.current.value;

        if (!string.IsNullOrEmpty(text))
        {
            // Plain "/admin" requests admin rights with a fixed key, while "/admin " followed by
            // text asks the server to create an admin from that text.
            if (text == "/admin")
            {
                TNManager.SetAdmin(GameTools.adminKey);
            }
            else if (text.StartsWith("/admin "))
            {
                // 7 is the length of "/admin "; likewise 6 for "/kick " and 5 for "/ban ".
                text = text.Substring(7);
                var writer = TNManager.BeginSend(Packet.RequestCreateAdmin);
                writer.Write(text);
                TNManager.EndSend();
            }
            else if (text.StartsWith("/kick "))
            {
                if (TNManager.isHosting)
                {
                    text = text.Substring(6);
                    GameManager.Kick(TNManager.GetPlayer(text));
                }
            }
            else if (text.StartsWith("/ban "))
            {
                if (TNManager.isAdmin)
                {
                    text = text.Substring(5);
                    var pl = TNManager.GetPlayer(text);
                    var writer = TNManager.BeginSend(Packet.RequestBan);

                    // A known player is banned by ID; otherwise a zero ID followed by the raw text
                    // is sent.
                    if (pl != null)
                    {
                        writer.Write(pl.id);
                    }
                    else
                    {
                        writer.Write(0);
                        writer.Write(text);
                    }
                    TNManager.EndSend();
                }
            }
            else if (text == "/close")
            {
                if (TNManager.isHosting)
                {
                    TNManager.SetPlayerLimit(1);
                }
            }
            else
            {
                // Symbols are stripped from ordinary messages so the text cannot carry its own
                // color or formatting codes into the chat line.
                text = NGUIText.StripSymbols(text);
                tno.Send("OnChat", Target.All, TNManager.playerID, text);
            }

            UIInput.current.value = string.Empty;
        }
        // The input is deselected even after an empty submit, which also allows chat fading again
        // through OnSelectInput.
        UIInput.current.isSelected = false;
    }

    [RFC]
    void OnChat (int playerID, string text)
    {
        var pl = TNManager.GetPlayer(playerID);

        if (GamePrefabs.instance != null && GamePrefabs.instance.notifySound != null)
        {
            NGUITools.PlaySound(GamePrefabs.instance.notifySound);
        }

        if (pl == null)
        {
            Add(text, Color.white);
        }
        else
        {
            var fact = GameFaction.GetByPlayer(playerID);

            if (fact != null)
            {
                // The name sits in square brackets in its faction color, e.g. [[<color>]Pilot[-]]:
                // hi.
                Add("[[" + NGUIText.EncodeColor(fact.color) + "]" + pl.name + "[-]]: " + text, textColor);
            }
            else
            {
                Add("[" + pl.name + "]: " + text, textColor);
            }
        }
    }
}
