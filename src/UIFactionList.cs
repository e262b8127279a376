/*
 * Shows a team-selection popup with one button per faction that controls a star system. Awake
 * destroys it in hotseat games and otherwise hides its children; Start waits a quarter second,
 * destroys it if the player already controls a faction, and otherwise scales it in and builds the
 * buttons sorted by faction uid. Update then shrinks and destroys it once the player has a
 * faction.
 */
#region References
using UnityEngine;
using System.Collections;
using TNet;
#endregion

/// <summary>
/// Script responsible for displaying a choice between available factions.
/// </summary>

public class UIFactionList : MonoBehaviour
{
    public GameObject itemPrefab;
    public UILabel title;
    public Transform root;
    public float spacing = 50f;
    public AnimationCurve scaleCurve = new AnimationCurve(
        new Keyframe(0f, 0f),
        new Keyframe(1f, 1f));

    bool mFading = false;

    void Awake ()
    {
        // This doesn't make sense in hotseat
        if (GameManager.gameType == GameManager.GameType.Hotseat)
        {
            Destroy(gameObject);
        }
        else
        {
            NGUITools.SetActiveChildren(gameObject, false);
        }
    }

    IEnumerator Start ()
    {
        yield return new WaitForSeconds(0.25f);

        if (GameFaction.playerControlled != null)
        {
            Destroy(gameObject);
            yield break;
        }

        if (GamePrefabs.instance != null && GamePrefabs.instance.notifySound != null)
        {
            NGUITools.PlaySound(GamePrefabs.instance.notifySound);
        }

        // The title reads "Waiting on Host" only in a cooperative game that the local client is
        // not hosting.
        title.text = Localization.Get(TNManager.isHosting || GameManager.restriction != GameManager.Restriction.Cooperative ?
            "Team Selection" : "Waiting on Host");
        NGUITools.SetActiveChildren(gameObject, true);

        transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        var tw = TweenScale.Begin(gameObject, 0.3f, Vector3.one);
        tw.method = UITweener.Method.Linear;
        tw.animationCurve = scaleCurve;

        var list = new List<GameFaction>();

        for (int i = 0; i < StarSystem.list.size; ++i)
        {
            var sys = StarSystem.list[i];
            if (sys.controllingFaction == null) continue;
            // Several systems can share one faction, so duplicates are skipped to give each
            // faction a single button.
            if (list.Contains(sys.controllingFaction)) continue;
            list.Add(sys.controllingFaction);
        }

        list.Sort(delegate(GameFaction f1, GameFaction f2) { return f1.uid.CompareTo(f2.uid); });

        // Centers the row around zero with a quarter-spacing shift; e.g. 3 factions at spacing 50
        // give -75 + 12.5 = -62.5, placing buttons at -62.5, -12.5 and 37.5.
        float offset = (-list.size * 0.5f * spacing) + (spacing * 0.25f);

        for (int i = 0; i < list.size; ++i)
        {
            var go = NGUITools.AddChild(root.gameObject, itemPrefab);
            go.transform.localPosition = new Vector3(offset, 0f, 0f);
            var choice = go.GetComponent<UIFactionChoice>();
            choice.faction = list[i];
            choice.label.text = choice.faction.uid.ToString();
            choice.background.color = choice.faction.color;
            offset += spacing;
        }
    }

    void Update ()
    {
        // mFading makes the shrink tween start only once; its one-shot onFinished handler then
        // destroys the object.
        if (!mFading && GameFaction.playerControlled != null)
        {
            mFading = true;
            var tween = TweenScale.Begin(gameObject, 0.1f, new Vector3(0.01f, 0.01f, 0.01f));
            tween.method = UITweener.Method.EaseIn;
            EventDelegate.Add(tween.onFinished, TweenFinished, true);
        }
    }

    void TweenFinished ()
    {
        Destroy(gameObject);
    }
}
