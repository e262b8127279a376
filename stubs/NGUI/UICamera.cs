// Stand-in for the NGUI UI library (UICamera, UIEventListener): a small working replacement written from how
// the game calls it. There is no raycasting: the start delivers input to an object through UICamera's entry.

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event state of the UI input, and the stand-in's entry through which input is delivered to an object.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Touch of the current event: -1 left button, -2 right button.
	/// </summary>
	static public int currentTouchID = -1;

	/// <summary>
	/// Camera that sent the current event.
	/// </summary>
	static public Camera currentCamera;

	/// <summary>
	/// Screen position of the current event.
	/// </summary>
	static public Vector2 lastTouchPosition = Vector2.zero;

	/// <summary>
	/// Hit of the current event (its point is the object's position).
	/// </summary>
	static public RaycastHit lastHit;

	/// <summary>
	/// Object that also receives every event.
	/// </summary>
	static public GameObject genericEventHandler;

	static List<UICamera> mList = new List<UICamera>();
	static GameObject mSelected;
	static int mTouches = 0;
	Camera mCam;

	/// <summary>
	/// Number of touches (pressed buttons) now.
	/// </summary>
	static public int touchCount { get { return mTouches; } }

	/// <summary>
	/// Selected object: changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.
	/// </summary>
	static public GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>
	/// This object's camera.
	/// </summary>
	public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

	void OnEnable () { mList.Add(this); }
	void OnDisable () { mList.Remove(this); }

	/// <summary>
	/// An active UICamera for the layer: one on an object of that layer, else the first one.
	/// </summary>
	static public UICamera FindCameraForLayer (int layer)
	{
		UICamera first = null;

		foreach (UICamera c in mList)
		{
			if (c == null) continue;
			if (c.gameObject.layer == layer) return c;
			if (first == null) first = c;
		}
		return first;
	}

	/// <summary>
	/// Send the event to the object's behaviours (UIEventListener among them), and to the generic handler.
	/// </summary>
	static void Notify (GameObject go, string funcName, object arg)
	{
		if (go == null || !go.activeInHierarchy) return;
		Send(go, funcName, arg);
		if (genericEventHandler != null && genericEventHandler != go) Send(genericEventHandler, funcName, arg);
	}

	static void Send (GameObject go, string funcName, object arg)
	{
		if (arg == null) go.SendMessage(funcName);
		else go.SendMessage(funcName, arg);
	}

	/// <summary>
	/// Set the event state for an event on the object. False if a ray could not hit it (inactive object,
	/// disabled collider or disabled button).
	/// </summary>
	static bool Begin (GameObject go, int touchID)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		UIButton btn = go.GetComponent<UIButton>();
		if (btn != null && !btn.isEnabled) return false;

		Camera cam = Camera.main;

		if (cam == null)
		{
			UICamera uc = FindCameraForLayer(go.layer);
			if (uc != null) cam = uc.cachedCamera;
		}
		currentTouchID = touchID;
		currentCamera = cam;
		Vector3 pos = go.transform.position;
		lastHit = new RaycastHit();
		lastHit.point = pos;
		lastTouchPosition = (cam != null) ? (Vector2)cam.ViewportToScreenPoint(cam.WorldToViewportPoint(pos)) : Vector2.zero;
		return true;
	}

	/// <summary>
	/// Press (true) or release (false) the left button on the object: OnPress(bool). A press selects it.
	/// </summary>
	static public bool Press (GameObject go, bool pressed)
	{
		if (!Begin(go, -1)) return false;
		mTouches = pressed ? 1 : 0;
		if (pressed) selectedObject = go;
		Notify(go, "OnPress", pressed);
		return true;
	}

	/// <summary>
	/// Left click: OnPress(true), OnPress(false), OnClick() with currentTouchID -1; the hit is the object's position
	/// moved by the offset.
	/// </summary>
	static public bool Click (GameObject go, Vector3 offset = default(Vector3)) { return Tap(go, -1, offset); }

	/// <summary>
	/// Right click: the same as Click with currentTouchID -2.
	/// </summary>
	static public bool RightClick (GameObject go) { return Tap(go, -2, Vector3.zero); }

	static bool Tap (GameObject go, int touchID, Vector3 offset)
	{
		if (!Begin(go, touchID)) return false;
		lastHit.point += offset;
		mTouches = 1;
		selectedObject = go;
		Notify(go, "OnPress", true);
		mTouches = 0;
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		return true;
	}

	/// <summary>
	/// Drag on the object: OnDrag(delta), with lastTouchPosition at the object's screen point plus delta.
	/// </summary>
	static public bool Drag (GameObject go, Vector2 delta)
	{
		if (!Begin(go, -1)) return false;
		lastTouchPosition += delta;
		Notify(go, "OnDrag", delta);
		return true;
	}

	/// <summary>
	/// Drag one object onto another: press on from, OnDrop(from) to onto, release of from.
	/// </summary>
	static public bool Drop (GameObject from, GameObject onto)
	{
		if (!Press(from, true)) return false;
		bool ok = Begin(onto, -1);
		if (ok) Notify(onto, "OnDrop", from);
		mTouches = 0;
		Notify(from, "OnPress", false);
		return ok;
	}

	/// <summary>
	/// Type the text into the input and submit it: UIInput.current is the input while OnSubmit runs on the
	/// behaviours of its object (or of its eventReceiver).
	/// </summary>
	static public bool Submit (UIInput input, string text)
	{
		if (input == null) return false;
		input.Submit(text);
		return true;
	}
}

/// <summary>
/// Forwards the events that reach its object to delegates.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	/// <summary>
	/// Event without argument.
	/// </summary>
	public delegate void VoidDelegate (GameObject go);

	/// <summary>
	/// Event with a bool.
	/// </summary>
	public delegate void BoolDelegate (GameObject go, bool state);

	/// <summary>
	/// Called on OnClick.
	/// </summary>
	public VoidDelegate onClick;

	/// <summary>
	/// Called on OnSelect.
	/// </summary>
	public BoolDelegate onSelect;

	void OnClick () { if (onClick != null) onClick(gameObject); }
	void OnSelect (bool selected) { if (onSelect != null) onSelect(gameObject, selected); }

	/// <summary>
	/// The object's listener, added if missing.
	/// </summary>
	static public UIEventListener Get (GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		if (l == null) l = go.AddComponent<UIEventListener>();
		return l;
	}
}
