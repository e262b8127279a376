// Stand-in for the NGUI UI library (widgets, panel, button, input, text list, grid, slider, root, follow target):
// a small working replacement written from how the game calls it; widgets keep what is set, nothing is drawn.

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the visible elements: colour and size.
/// </summary>
public class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	Transform mTrans;

	/// <summary>
	/// Widget's colour.
	/// </summary>
	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>
	/// Widget's alpha (the colour's a).
	/// </summary>
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }

	/// <summary>
	/// Widget's width in pixels.
	/// </summary>
	public int width = 100;

	/// <summary>
	/// Widget's height in pixels.
	/// </summary>
	public int height = 100;

	/// <summary>
	/// The widget's transform.
	/// </summary>
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
}

/// <summary>
/// Text widget. Every character is printed with the same fixed glyph size.
/// </summary>
public class UILabel : UIWidget
{
	const float mGlyphWidth = 10f, mGlyphHeight = 20f;
	string mText = "";

	/// <summary>
	/// Label's text, with NGUI markup.
	/// </summary>
	public string text { get { return mText; } set { mText = value; } }

	/// <summary>
	/// Printed size: longest line's characters (markup removed) times 10, lines times 20.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			string s = NGUIText.StripSymbols(mText);
			if (string.IsNullOrEmpty(s)) return Vector2.zero;
			string[] lines = s.Split('\n');
			int max = 0;
			foreach (string line in lines) max = Mathf.Max(max, line.Length);
			return new Vector2(max * mGlyphWidth, lines.Length * mGlyphHeight);
		}
	}

	/// <summary>
	/// Target of the first [url=...] link on the line at the position (lines run down from the label's position, one
	/// glyph height each), or null.
	/// </summary>
	public string GetUrlAtPosition (Vector3 worldPos)
	{
		string[] lines = (mText ?? "").Split('\n');
		int i = Mathf.FloorToInt((cachedTransform.position.y - worldPos.y) / mGlyphHeight);
		int start = (i >= 0 && i < lines.Length) ? lines[i].IndexOf("[url=") : -1;
		if (start < 0) return null;
		start += 5;
		int end = lines[i].IndexOf(']', start);
		return (end < 0) ? null : lines[i].Substring(start, end - start);
	}
}

/// <summary>
/// Sprite widget.
/// </summary>
public class UISprite : UIWidget
{
	/// <summary>
	/// Name of the sprite in its atlas.
	/// </summary>
	public string spriteName;

	/// <summary>
	/// Filled part (0 to 1).
	/// </summary>
	public float fillAmount = 1f;

	/// <summary>
	/// Sliced border: left, bottom, right, top.
	/// </summary>
	public Vector4 border;
}

/// <summary>
/// Panel: a group of widgets with a common alpha.
/// </summary>
public class UIPanel : MonoBehaviour
{
	/// <summary>
	/// Panel's alpha.
	/// </summary>
	public float alpha = 1f;
}

/// <summary>
/// Button: can be disabled (its collider follows).
/// </summary>
public class UIButton : MonoBehaviour
{
	bool mEnabled = true;

	/// <summary>
	/// Whether the button takes clicks. UICamera delivers nothing to a disabled button.
	/// </summary>
	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			Collider c = collider;
			if (c != null) c.enabled = value;
		}
	}
}

/// <summary>
/// Text input field.
/// </summary>
public class UIInput : MonoBehaviour
{
	/// <summary>
	/// The input being submitted (set during OnSubmit).
	/// </summary>
	static public UIInput current;

	/// <summary>
	/// Object whose behaviours get OnSubmit (this object when null).
	/// </summary>
	public GameObject eventReceiver;

	/// <summary>
	/// Input's text.
	/// </summary>
	public string value = "";

	/// <summary>
	/// Whether this input is UICamera's selected object.
	/// </summary>
	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (isSelected) UICamera.selectedObject = null;
		}
	}

	/// <summary>
	/// Submit the text: current is this input while OnSubmit runs on the receiver's behaviours.
	/// </summary>
	internal void Submit (string text)
	{
		value = text;
		current = this;
		try { ((eventReceiver != null) ? eventReceiver : gameObject).SendMessage("OnSubmit"); }
		finally { current = null; }
	}
}

/// <summary>
/// List of text lines shown by a label.
/// </summary>
public class UITextList : MonoBehaviour
{
	/// <summary>
	/// Label that shows the lines (joined by new lines).
	/// </summary>
	public UILabel textLabel;

	List<string> mLines = new List<string>();

	/// <summary>
	/// Add a line.
	/// </summary>
	public void Add (string text) { mLines.Add(text); UpdateLabel(); }

	/// <summary>
	/// Remove all lines.
	/// </summary>
	public void Clear () { mLines.Clear(); UpdateLabel(); }

	void UpdateLabel () { if (textLabel != null) textLabel.text = string.Join("\n", mLines); }
}

/// <summary>
/// Lays its active children out in a row.
/// </summary>
public class UIGrid : MonoBehaviour
{
	/// <summary>
	/// Cell width in pixels.
	/// </summary>
	public float cellWidth = 200f;

	/// <summary>
	/// Place the active children one cell apart, in child order.
	/// </summary>
	public void Reposition ()
	{
		Transform t = transform;

		for (int i = 0, n = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			float z = c.localPosition.z;
			c.localPosition = new Vector3(cellWidth * n, 0f, z);
			++n;
		}
	}
}

/// <summary>
/// Slider.
/// </summary>
public class UISlider : MonoBehaviour
{
	/// <summary>
	/// Slider's value (0 to 1).
	/// </summary>
	public float value;
}

/// <summary>
/// Root of a UI hierarchy.
/// </summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>
	/// Active roots.
	/// </summary>
	static public List<UIRoot> list = new List<UIRoot>();

	/// <summary>
	/// Pixel size adjustment (always 1 here).
	/// </summary>
	public float pixelSizeAdjustment { get { return 1f; } }

	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }

	/// <summary>
	/// Call the method on every behaviour of every active object.
	/// </summary>
	static public void Broadcast (string funcName) { Broadcast(funcName, null); }

	/// <summary>
	/// Call the method with the argument on every behaviour of every active object.
	/// </summary>
	static public void Broadcast (string funcName, object param)
	{
		Transform[] all = Object.FindObjectsOfType<Transform>();

		foreach (Transform t in all)
		{
			if (t == null || !t.gameObject.activeInHierarchy) continue;
			if (param == null) t.gameObject.SendMessage(funcName);
			else t.gameObject.SendMessage(funcName, param);
		}
	}
}

/// <summary>
/// Keeps its object over its target's screen position each frame.
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
	/// <summary>
	/// Followed world object.
	/// </summary>
	public Transform target;

	void LateUpdate ()
	{
		Camera game = Camera.main;
		if (target == null || game == null) return;
		Vector3 pos = game.WorldToViewportPoint(target.position);
		UICamera ui = UICamera.FindCameraForLayer(gameObject.layer);
		if (ui != null && ui.cachedCamera != null) pos = ui.cachedCamera.ViewportToScreenPoint(pos);
		pos.z = 0f;
		transform.localPosition = pos;
	}
}

/// <summary>
/// HUD text add-on: the type of an unused field only.
/// </summary>
public class HUDText : MonoBehaviour { }
