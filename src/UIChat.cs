using UnityEngine;

/// <summary>
/// Base of the chat windows: a list of coloured lines that fade out after a while.
/// </summary>

public class UIChat : MonoBehaviour
{
	class ChatLine
	{
		public string text;
		public float time;
	}

	public UITextList textList;

	/// <summary>
	/// Seconds a line stays before it fades out.
	/// </summary>

	public float fadeDelay = 10f;

	/// <summary>
	/// Whether old lines fade out (not while the player is typing).
	/// </summary>

	[System.NonSerialized] public bool allowChatFading = true;

	TNet.List<ChatLine> mLines = new TNet.List<ChatLine>();

	/// <summary>
	/// Add a line of text in this colour.
	/// </summary>

	public void Add (string text, Color color)
	{
		ChatLine line = new ChatLine();
		line.text = "[" + NGUIText.EncodeColor(color) + "]" + text + "[-]";
		line.time = Time.realtimeSinceStartup;
		mLines.Add(line);
		textList.Add(line.text);
	}

	protected void Update ()
	{
		float now = Time.realtimeSinceStartup;

		// While fading is not allowed, the lines keep looking fresh
		if (!allowChatFading)
		{
			for (int i = 0; i < mLines.size; ++i) mLines[i].time = now;
			return;
		}

		if (mLines.size == 0 || mLines[0].time + fadeDelay > now) return;

		while (mLines.size > 0 && mLines[0].time + fadeDelay <= now) mLines.RemoveAt(0);

		textList.Clear();
		for (int i = 0; i < mLines.size; ++i) textList.Add(mLines[i].text);
	}
}
