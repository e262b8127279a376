// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// An object in the scene: a transform, components and an active state.
/// </summary>

public sealed class GameObject : Object
{
	internal Transform mTrans;
	internal List<Component> mComps = new List<Component>();
	internal bool mActive = true;
	internal bool mKeep;

	/// <summary>Layer of the object.</summary>
	public int layer;

	/// <summary>Tag of the object ("MainCamera" marks the main camera's object).</summary>
	public string tag = "Untagged";

	/// <summary>New active object at the root.</summary>
	public GameObject () : this("New Game Object") { }

	/// <summary>New active object at the root with the given name.</summary>
	public GameObject (string name)
	{
		mName = name;
		mTrans = new Transform();
		Attach(mTrans);
		EngineLoop.sObjects.Add(this);
	}

	/// <summary>The object's transform.</summary>
	public Transform transform { get { return mTrans; } }

	/// <summary>Own active flag.</summary>
	public bool activeSelf { get { return mActive; } }

	/// <summary>Active with all its parents.</summary>
	public bool activeInHierarchy
	{
		get
		{
			GameObject g = this;

			for (;;)
			{
				if (!g.mActive || g.mDestroyed) return false;
				Transform p = g.mTrans.mParent;
				if ((object)p == null) return true;
				g = p.mGo;
			}
		}
	}

	/// <summary>Activates or deactivates the object; its behaviours get Awake/OnEnable or OnDisable.</summary>
	public void SetActive (bool value)
	{
		if (mActive == value || mDestroyed) return;
		mActive = value;
		EngineLoop.Refresh(this);
	}

	internal void Attach (Component c)
	{
		c.mGo = this;
		mComps.Add(c);
		c.OnAttach();
	}

	/// <summary>Adds a component of type T (Awake and OnEnable run at once if the object is active).</summary>
	public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

	/// <summary>Adds a component of the given type (and the components it requires).</summary>
	public Component AddComponent (Type type)
	{
		object[] req = type.GetCustomAttributes(typeof(RequireComponent), true);

		for (int i = 0; i < req.Length; ++i)
		{
			Type rt = ((RequireComponent)req[i]).mType;
			if (rt != null && GetComponent(rt) == null) AddComponent(rt);
		}

		Component c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		MonoBehaviour mb = c as MonoBehaviour;
		if (mb != null && activeInHierarchy) EngineLoop.Wake(mb);
		return c;
	}

	static Dictionary<string, Type> mTypes = new Dictionary<string, Type>();

	/// <summary>Adds a component whose type is found by name among the loaded assemblies.</summary>
	public Component AddComponent (string className)
	{
		Type t;

		if (!mTypes.TryGetValue(className, out t))
		{
			System.Reflection.Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();

			for (int i = 0; i < asms.Length && t == null; ++i)
			{
				Type c = asms[i].GetType(className);
				if (c != null && typeof(Component).IsAssignableFrom(c)) t = c;
			}
			mTypes[className] = t;
		}

		if (t == null)
		{
			Debug.LogError("AddComponent: no component type named '" + className + "'");
			return null;
		}
		return AddComponent(t);
	}

	/// <summary>First component of type T, or null.</summary>
	public T GetComponent<T> () where T : Component { return (T)GetComponent(typeof(T)); }

	/// <summary>First component of the given type, or null.</summary>
	public Component GetComponent (Type type)
	{
		for (int i = 0; i < mComps.Count; ++i)
		{
			Component c = mComps[i];
			if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
		}
		return null;
	}

	/// <summary>All components of type T.</summary>
	public T[] GetComponents<T> () where T : Component
	{
		List<T> list = new List<T>();
		Collect(list, false, false);
		return list.ToArray();
	}

	/// <summary>First component of type T on this object or an active child.</summary>
	public T GetComponentInChildren<T> () where T : Component
	{
		T[] list = GetComponentsInChildren<T>(false);
		return list.Length > 0 ? list[0] : null;
	}

	/// <summary>Components of type T on this object and its children (active ones unless includeInactive).</summary>
	public T[] GetComponentsInChildren<T> (bool includeInactive = false) where T : Component
	{
		List<T> list = new List<T>();
		Collect(list, true, includeInactive);
		return list.ToArray();
	}

	void Collect<T> (List<T> list, bool children, bool inactive) where T : Component
	{
		if (children && !inactive && !activeInHierarchy) return;

		for (int i = 0; i < mComps.Count; ++i)
		{
			T c = mComps[i] as T;
			if ((object)c != null && !c.mDestroyed) list.Add(c);
		}
		if (!children) return;
		for (int i = 0; i < mTrans.mChildren.Count; ++i) mTrans.mChildren[i].mGo.Collect(list, true, inactive);
	}

	/// <summary>Calls the named method (no argument) on every behaviour of this object.</summary>
	public void SendMessage (string methodName) { EngineLoop.Send(this, methodName, null, false); }

	/// <summary>Calls the named method on every behaviour of this object, with the value if it takes one.</summary>
	public void SendMessage (string methodName, object value) { EngineLoop.Send(this, methodName, value, true); }

	/// <summary>The ParticleSystem component, or null.</summary>
	public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
}

/// <summary>
/// Part of a game object.
/// </summary>

public class Component : Object
{
	internal GameObject mGo;

	internal virtual void OnAttach () { }
	internal virtual void OnDetach () { }

	/// <summary>The game object this component is on.</summary>
	public GameObject gameObject { get { return mGo; } }

	/// <summary>The game object's transform.</summary>
	public Transform transform { get { return mGo.mTrans; } }

	/// <summary>The game object's name.</summary>
	public override string name { get { return mGo.mName; } set { mGo.mName = value; } }

	/// <summary>First component of type T on the same object, or null.</summary>
	public T GetComponent<T> () where T : Component { return mGo.GetComponent<T>(); }

	/// <summary>All components of type T on the same object.</summary>
	public T[] GetComponents<T> () where T : Component { return mGo.GetComponents<T>(); }

	/// <summary>SendMessage on the game object.</summary>
	public void SendMessage (string methodName) { mGo.SendMessage(methodName); }

	/// <summary>The Animation component, or null.</summary>
	public Animation animation { get { return mGo.GetComponent<Animation>(); } }

	/// <summary>The Collider component, or null.</summary>
	public Collider collider { get { return mGo.GetComponent<Collider>(); } }

	/// <summary>The Camera component, or null.</summary>
	public Camera camera { get { return mGo.GetComponent<Camera>(); } }

	/// <summary>The ParticleSystem component, or null.</summary>
	public ParticleSystem particleSystem { get { return mGo.GetComponent<ParticleSystem>(); } }
}

/// <summary>
/// Position, rotation and scale of an object, and its place in the hierarchy.
/// </summary>

public class Transform : Component
{
	internal Transform mParent;
	internal List<Transform> mChildren = new List<Transform>();
	internal Vector3 mPos;
	internal Quaternion mRot = Quaternion.identity;
	internal Vector3 mScale = Vector3.one;

	internal Transform () { }

	/// <summary>Position relative to the parent.</summary>
	public Vector3 localPosition { get { return mPos; } set { mPos = value; } }

	/// <summary>Rotation relative to the parent.</summary>
	public Quaternion localRotation { get { return mRot; } set { mRot = value; } }

	/// <summary>Scale relative to the parent.</summary>
	public Vector3 localScale { get { return mScale; } set { mScale = value; } }

	/// <summary>World position.</summary>
	public Vector3 position
	{
		get { return ((object)mParent == null) ? mPos : mParent.TransformPoint(mPos); }
		set { mPos = ((object)mParent == null) ? value : mParent.InverseTransformPoint(value); }
	}

	/// <summary>World rotation.</summary>
	public Quaternion rotation
	{
		get { return ((object)mParent == null) ? mRot : mParent.rotation * mRot; }
		set { mRot = ((object)mParent == null) ? value : Quaternion.Inverse(mParent.rotation) * value; }
	}

	internal Vector3 lossyScale { get { return ((object)mParent == null) ? mScale : Vector3.Scale(mParent.lossyScale, mScale); } }

	/// <summary>Point from this transform's local space to world space.</summary>
	public Vector3 TransformPoint (Vector3 p)
	{
		p = mPos + mRot * Vector3.Scale(mScale, p);
		return ((object)mParent == null) ? p : mParent.TransformPoint(p);
	}

	/// <summary>Point from world space to this transform's local space.</summary>
	public Vector3 InverseTransformPoint (Vector3 p)
	{
		if ((object)mParent != null) p = mParent.InverseTransformPoint(p);
		p = Quaternion.Inverse(mRot) * (p - mPos);
		return new Vector3(Div(p.x, mScale.x), Div(p.y, mScale.y), Div(p.z, mScale.z));
	}

	static float Div (float a, float b) { return (b == 0f) ? 0f : a / b; }

	/// <summary>Parent transform (null at the root); setting it keeps the world position, rotation and scale.</summary>
	public Transform parent
	{
		get { return mParent; }
		set
		{
			if (ReferenceEquals(value, mParent)) return;
			for (Transform t = value; (object)t != null; t = t.mParent) if (ReferenceEquals(t, this)) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if ((object)mParent != null) mParent.mChildren.Remove(this);
			mParent = value;
			if ((object)value != null) value.mChildren.Add(this);
			position = pos;
			rotation = rot;
			Vector3 ps = ((object)value == null) ? Vector3.one : value.lossyScale;
			mScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			EngineLoop.Refresh(mGo);
		}
	}

	/// <summary>Number of children.</summary>
	public int childCount { get { return mChildren.Count; } }

	/// <summary>Child by index.</summary>
	public Transform GetChild (int index) { return mChildren[index]; }

	/// <summary>Direct child by name, or null.</summary>
	public Transform Find (string name)
	{
		for (int i = 0; i < mChildren.Count; ++i) if (mChildren[i].mGo.mName == name) return mChildren[i];
		return null;
	}
}
