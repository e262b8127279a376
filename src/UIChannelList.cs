using UnityEngine;
using TNet;

/// <summary>
/// The lobby's list of the server's game channels: one UIChannelListItem per channel whose data it can show,
/// filled when the lobby is shown and again every few seconds while it stays shown.
/// </summary>

public class UIChannelList : MonoBehaviour
{
	/// <summary>
	/// Item made for each channel (a UIChannelListItem).
	/// </summary>

	public GameObject itemPrefab;

	/// <summary>
	/// Seconds between two refreshes of the list.
	/// </summary>

	public float refreshDelay = 2f;

	float mNext = 0f;

	void OnEnable () { mNext = 0f; }

	void Update ()
	{
		if (mNext > Time.realtimeSinceStartup) return;
		mNext = Time.realtimeSinceStartup + refreshDelay;

		for (int i = transform.childCount; i > 0; ) Destroy(transform.GetChild(--i).gameObject);
		if (!TNManager.isConnected) return;

		List<Channel> channels = TNManager.channels;

		for (int i = 0; i < channels.size; ++i)
		{
			Channel ch = channels[i];
			if (string.IsNullOrEmpty(ch.data)) continue;
			UIChannelListItem item = NGUITools.AddChild(gameObject, itemPrefab).GetComponent<UIChannelListItem>();
			item.id = ch.id;
			item.Set(ch.playerCount, ch.playerLimit, !string.IsNullOrEmpty(ch.password), ch.persistent, ch.level, ch.data);
			if (!item.isValid) Destroy(item.gameObject);
		}
	}
}
