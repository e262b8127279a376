// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// A component that can be enabled and disabled.
/// </summary>

public class Behaviour : Component
{
	internal bool mEnabled = true;

	internal virtual void OnEnabledChanged () { }

	/// <summary>Enabled behaviours are updated; changing it calls OnEnable or OnDisable.</summary>
	public bool enabled
	{
		get { return mEnabled; }
		set
		{
			if (mEnabled == value) return;
			mEnabled = value;
			OnEnabledChanged();
		}
	}
}

/// <summary>
/// Base of the game's scripts; the engine's callbacks (Awake, Update, ...) are found by name, private ones too.
/// </summary>

public class MonoBehaviour : Behaviour
{
	internal Magic mMagic;
	internal bool mAwake;
	internal bool mOnEnabled;
	internal bool mStarted;

	internal override void OnAttach ()
	{
		mMagic = Magic.Get(GetType());
		EngineLoop.sBehaviours.Add(this);
	}

	internal override void OnEnabledChanged ()
	{
		if (!mAwake || mDestroyed || !mGo.activeInHierarchy) return;

		if (mEnabled && !mOnEnabled)
		{
			mOnEnabled = true;
			EngineLoop.Call(this, mMagic.onEnable);
		}
		else if (!mEnabled && mOnEnabled)
		{
			mOnEnabled = false;
			EngineLoop.Call(this, mMagic.onDisable);
		}
	}

	/// <summary>Runs the routine at once up to its first yield, then as its yields allow.</summary>
	public Coroutine StartCoroutine (IEnumerator routine)
	{
		if (routine == null) return null;

		if (mDestroyed || !mGo.activeInHierarchy)
		{
			Debug.LogError("Coroutine couldn't be started because the game object '" + mGo.mName + "' is inactive!");
			return null;
		}

		Coroutine c = new Coroutine();
		c.mOwner = this;
		c.mStack.Add(routine);
		EngineLoop.sRoutines.Add(c);
		c.Advance();
		return c;
	}

	/// <summary>Stops every coroutine this behaviour started.</summary>
	public void StopAllCoroutines ()
	{
		List<Coroutine> list = EngineLoop.sRoutines;
		for (int i = 0; i < list.Count; ++i) if (ReferenceEquals(list[i].mOwner, this)) list[i].mDone = true;
	}
}

/// <summary>
/// Base of what a coroutine may yield.
/// </summary>

public class YieldInstruction { }

/// <summary>
/// Yielded by a coroutine: it resumes once this much scaled time has passed.
/// </summary>

public sealed class WaitForSeconds : YieldInstruction
{
	internal float mSeconds;

	/// <summary>Wait of the given scaled seconds.</summary>
	public WaitForSeconds (float seconds) { mSeconds = seconds; }
}

/// <summary>
/// A running coroutine; yielding it waits until it ends.
/// </summary>

public sealed class Coroutine : YieldInstruction
{
	internal MonoBehaviour mOwner;
	internal Coroutine mWaiter;
	internal List<IEnumerator> mStack = new List<IEnumerator>();
	internal object mWait;
	internal double mUntil;
	internal int mFrame;
	internal bool mDone;

	internal bool ready
	{
		get
		{
			object w = mWait;
			if (w is WaitForSeconds) return EngineLoop.mTime >= mUntil && EngineLoop.mFrame > mFrame;
			if (w is Coroutine) return ((Coroutine)w).mDone;

			if (w is WWW)
			{
				WWW www = (WWW)w;
				www.Wait();
				return www.isDone;
			}
			return EngineLoop.mFrame > mFrame;
		}
	}

	internal void Advance ()
	{
		while (!mDone)
		{
			IEnumerator e = mStack[mStack.Count - 1];
			bool more;

			try
			{
				more = e.MoveNext();
			}
			catch (Exception ex)
			{
				EngineLoop.LogException(ex, mOwner, "coroutine");
				mDone = true;
				return;
			}

			if (!more)
			{
				mStack.RemoveAt(mStack.Count - 1);
				if (mStack.Count > 0) continue;
				mDone = true;
				if (mWaiter != null && !mWaiter.mDone) mWaiter.Advance();
				return;
			}

			object y = e.Current;

			if (y is IEnumerator)
			{
				mStack.Add((IEnumerator)y);
				continue;
			}

			Coroutine c = y as Coroutine;

			if (c != null)
			{
				if (c.mDone) continue;
				c.mWaiter = this;
			}

			mWait = y;
			mFrame = EngineLoop.mFrame;
			if (y is WaitForSeconds) mUntil = EngineLoop.mTime + ((WaitForSeconds)y).mSeconds;
			return;
		}
	}
}

/// <summary>
/// The engine's callbacks of one script type, found once by name.
/// </summary>

internal sealed class Magic
{
	internal MethodInfo awake, onEnable, start, update, lateUpdate, onPostRender, onDisable, onDestroy;

	static Dictionary<Type, Magic> mCache = new Dictionary<Type, Magic>();
	static Dictionary<Type, Dictionary<string, MethodInfo[]>> mNamed = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

	static internal Magic Get (Type t)
	{
		Magic m;

		if (!mCache.TryGetValue(t, out m))
		{
			m = new Magic();
			m.awake = Find(t, "Awake");
			m.onEnable = Find(t, "OnEnable");
			m.start = Find(t, "Start");
			m.update = Find(t, "Update");
			m.lateUpdate = Find(t, "LateUpdate");
			m.onPostRender = Find(t, "OnPostRender");
			m.onDisable = Find(t, "OnDisable");
			m.onDestroy = Find(t, "OnDestroy");
			mCache[t] = m;
		}
		return m;
	}

	static MethodInfo Find (Type t, string name)
	{
		MethodInfo[] list = Methods(t, name);
		for (int i = 0; i < list.Length; ++i) if (list[i].GetParameters().Length == 0) return list[i];
		return null;
	}

	static internal MethodInfo[] Methods (Type type, string name)
	{
		Dictionary<string, MethodInfo[]> named;
		MethodInfo[] result;

		if (!mNamed.TryGetValue(type, out named))
		{
			named = new Dictionary<string, MethodInfo[]>();
			mNamed[type] = named;
		}

		if (!named.TryGetValue(name, out result))
		{
			List<MethodInfo> list = new List<MethodInfo>();

			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance |
					BindingFlags.Public | BindingFlags.NonPublic);

				for (int i = 0; i < ms.Length; ++i)
					if (ms[i].Name == name && !ms[i].IsGenericMethodDefinition)
						list.Add(ms[i]);
			}
			result = list.ToArray();
			named[name] = result;
		}
		return result;
	}
}
