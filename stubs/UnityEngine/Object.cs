// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Base of everything the engine keeps. A destroyed object compares equal to null and is false in an 'if'.
/// </summary>

public class Object
{
	internal string mName;
	internal bool mDestroyed;
	internal bool mDying;

	/// <summary>Name of the object (a component shares its game object's name).</summary>
	public virtual string name { get { return mName; } set { mName = value; } }

	/// <summary>Destroys the object (a game object with its children) at the end of the frame.</summary>
	static public void Destroy (Object obj)
	{
		if (obj == null || obj.mDying || obj is Transform) return;
		obj.mDying = true;
		EngineLoop.sDestroy.Add(obj);
	}

	/// <summary>Keeps the object's root game object alive when a new level loads.</summary>
	static public void DontDestroyOnLoad (Object obj)
	{
		GameObject go = obj as GameObject;
		if (go == null && obj is Component) go = ((Component)obj).gameObject;
		if (go != null) go.mKeep = true;
	}

	/// <summary>Clone of the object: a game object is copied with its children and components.</summary>
	static public Object Instantiate (Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }

	/// <summary>Clone of the object, placed at the given position and rotation.</summary>
	static public Object Instantiate (Object original, Vector3 position, Quaternion rotation)
	{
		return Clone(original, true, position, rotation);
	}

	/// <summary>Live components (or game objects) of type T on objects active in the hierarchy.</summary>
	static public T[] FindObjectsOfType<T> () where T : Object
	{
		List<T> list = new List<T>();
		List<GameObject> all = EngineLoop.sObjects;

		for (int i = 0; i < all.Count; ++i)
		{
			GameObject go = all[i];
			if (!go.activeInHierarchy) continue;
			Object o = go;
			if (o is T) list.Add((T)o);

			for (int b = 0; b < go.mComps.Count; ++b)
			{
				Component c = go.mComps[b];
				if (!c.mDestroyed && c is T) list.Add((T)(Object)c);
			}
		}
		return list.ToArray();
	}

	/// <summary>First live object of type T, or null.</summary>
	static public T FindObjectOfType<T> () where T : Object
	{
		T[] list = FindObjectsOfType<T>();
		return list.Length > 0 ? list[0] : null;
	}

	static bool Same (Object a, Object b)
	{
		bool an = (object)a == null, bn = (object)b == null;
		if (an && bn) return true;
		if (bn) return a.mDestroyed;
		if (an) return b.mDestroyed;
		return ReferenceEquals(a, b);
	}

	/// <summary>Equality as the engine has it: a destroyed object equals null.</summary>
	static public bool operator == (Object a, Object b) { return Same(a, b); }

	/// <summary>Inequality as the engine has it.</summary>
	static public bool operator != (Object a, Object b) { return !Same(a, b); }

	/// <summary>True if the object exists and is not destroyed.</summary>
	static public implicit operator bool (Object o) { return !Same(o, null); }

	/// <summary>Equality as the engine has it.</summary>
	public override bool Equals (object other)
	{
		if (other != null && !(other is Object)) return false;
		return Same(this, other as Object);
	}

	/// <summary>Identity hash.</summary>
	public override int GetHashCode () { return base.GetHashCode(); }

	/// <summary>The object's name.</summary>
	public override string ToString () { return mName; }

	// ---- Instantiate ----

	static Dictionary<Type, FieldInfo[]> mFields = new Dictionary<Type, FieldInfo[]>();

	static Object Clone (Object original, bool place, Vector3 pos, Quaternion rot)
	{
		if (original == null) throw new ArgumentException("The object you want to instantiate is null.");
		Component comp = original as Component;
		GameObject src = (comp != null) ? comp.gameObject : original as GameObject;

		if (src == null)
		{
			Object copy = (Object)original.MemberwiseClone();
			copy.mName = original.mName + "(Clone)";
			return copy;
		}

		Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		List<Component> from = new List<Component>();
		List<Component> to = new List<Component>();
		GameObject go = CloneTree(src, null, map, from, to);
		for (int i = 0; i < from.Count; ++i) CopyFields(from[i], to[i], map);

		Transform t = go.mTrans;
		t.mPos = place ? pos : src.mTrans.position;
		t.mRot = place ? rot : src.mTrans.rotation;
		go.mName = src.mName + "(Clone)";
		go.mActive = src.mActive;
		EngineLoop.Refresh(go);
		return map[original];
	}

	static GameObject CloneTree (GameObject src, Transform parent, Dictionary<Object, Object> map,
		List<Component> from, List<Component> to)
	{
		GameObject go = new GameObject(src.mName);
		go.mActive = (parent != null) && src.mActive;
		go.layer = src.layer;
		go.tag = src.tag;
		Transform t = go.mTrans, st = src.mTrans;
		t.mPos = st.mPos;
		t.mRot = st.mRot;
		t.mScale = st.mScale;

		if (parent != null)
		{
			t.mParent = parent;
			parent.mChildren.Add(t);
		}
		map[src] = go;
		map[st] = t;

		for (int i = 0; i < src.mComps.Count; ++i)
		{
			Component c = src.mComps[i];
			if (c is Transform || c.mDestroyed) continue;
			Component d = (Component)Activator.CreateInstance(c.GetType(), true);
			go.Attach(d);
			map[c] = d;
			from.Add(c);
			to.Add(d);
		}

		for (int i = 0; i < st.mChildren.Count; ++i) CloneTree(st.mChildren[i].mGo, t, map, from, to);
		return go;
	}

	/// <summary>
	/// Copies what the engine serializes: public fields not marked NonSerialized (all fields of the engine's own
	/// components) holding values, strings, enums, curves, engine objects and arrays of those.
	/// </summary>

	static void CopyFields (Component src, Component dst, Dictionary<Object, Object> map)
	{
		FieldInfo[] fields;
		Type type = src.GetType();

		if (!mFields.TryGetValue(type, out fields))
		{
			List<FieldInfo> list = new List<FieldInfo>();

			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = (t.Namespace == "UnityEngine");
				FieldInfo[] fs = t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

				for (int i = 0; i < fs.Length; ++i)
				{
					FieldInfo f = fs[i];
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!f.IsPublic && !engine)) continue;
					if (Copyable(f.FieldType) || (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1 &&
						Copyable(f.FieldType.GetElementType()))) list.Add(f);
				}
			}
			fields = list.ToArray();
			mFields[type] = fields;
		}

		for (int i = 0; i < fields.Length; ++i)
			fields[i].SetValue(dst, CopyValue(fields[i].GetValue(src), map));

		Behaviour b = src as Behaviour;
		if (b != null) ((Behaviour)dst).mEnabled = b.mEnabled;
	}

	static bool Copyable (Type t)
	{
		return t.IsValueType || t == typeof(string) || t == typeof(AnimationCurve) || typeof(Object).IsAssignableFrom(t);
	}

	static object CopyValue (object v, Dictionary<Object, Object> map)
	{
		if (v == null) return null;
		Object o = v as Object;

		if ((object)o != null)
		{
			Object m;
			return map.TryGetValue(o, out m) ? m : o;
		}

		AnimationCurve curve = v as AnimationCurve;
		if (curve != null) return new AnimationCurve((Keyframe[])curve.keys.Clone());
		Array arr = v as Array;

		if (arr != null)
		{
			Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
			for (int i = 0; i < arr.Length; ++i) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
			return copy;
		}
		return v;
	}
}
