// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Stand-in entry: the frame loop that the start and the tests drive. Time passes only through Step.
/// </summary>

static public class EngineLoop
{
	/// <summary>Builds the objects of a level; Application.LoadLevel calls it with the level's name.</summary>
	static public Action<string> levelBuilder;

	/// <summary>Where Debug.Log, warnings, errors and OpenURL print (default: the console).</summary>
	static public Action<string> output = Console.WriteLine;

	static internal List<GameObject> sObjects = new List<GameObject>();
	static internal List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
	static internal List<Camera> sCameras = new List<Camera>();
	static internal List<ParticleSystem> sParticles = new List<ParticleSystem>();
	static internal List<Coroutine> sRoutines = new List<Coroutine>();
	static internal List<Object> sDestroy = new List<Object>();

	static internal double mTime, mRealtime, mLevelTime;
	static internal float mDelta, mUnscaledDelta, mTimeScale = 1f;
	static internal int mFrame;
	static internal string mLevel = "";
	static internal bool mQuit;

	/// <summary>True once Application.Quit was called.</summary>
	static public bool quitRequested { get { return mQuit; } }

	/// <summary>
	/// One frame of that real length: time advances, then Start, Update, coroutines, particles, LateUpdate,
	/// OnPostRender (enabled cameras' objects) and the end-of-frame destroys.
	/// </summary>

	static public void Step (float seconds)
	{
		if (seconds < 0f) seconds = 0f;
		Flush();
		++mFrame;
		mUnscaledDelta = seconds;
		mDelta = seconds * mTimeScale;
		mRealtime += seconds;
		mTime += mDelta;
		mLevelTime += mDelta;

		MonoBehaviour[] list = sBehaviours.ToArray();

		for (int i = 0; i < list.Length; ++i)
		{
			MonoBehaviour b = list[i];
			if (b.mOnEnabled && !b.mStarted) Start(b);
		}

		for (int i = 0; i < list.Length; ++i)
		{
			MonoBehaviour b = list[i];
			if (!b.mOnEnabled) continue;
			if (!b.mStarted) Start(b);
			if (b.mMagic.update != null && b.mOnEnabled) Call(b, b.mMagic.update);
		}

		Coroutine[] routines = sRoutines.ToArray();

		for (int i = 0; i < routines.Length; ++i)
		{
			Coroutine c = routines[i];
			if (c.mDone) continue;
			if (c.mOwner.mDestroyed || !c.mOwner.mGo.activeInHierarchy) c.mDone = true;
			else if (c.ready) c.Advance();
		}
		sRoutines.RemoveAll(IsDone);

		ParticleSystem[] ps = sParticles.ToArray();
		for (int i = 0; i < ps.Length; ++i) if (!ps[i].mDestroyed && ps[i].mGo.activeInHierarchy) ps[i].Simulate();

		for (int i = 0; i < list.Length; ++i)
		{
			MonoBehaviour b = list[i];
			if (b.mOnEnabled && b.mStarted && b.mMagic.lateUpdate != null) Call(b, b.mMagic.lateUpdate);
		}

		Camera[] cams = sCameras.ToArray();

		for (int i = 0; i < cams.Length; ++i)
		{
			Camera cam = cams[i];
			if (cam.mDestroyed || !cam.mEnabled || !cam.mGo.activeInHierarchy) continue;
			Component[] comps = cam.mGo.mComps.ToArray();

			for (int b = 0; b < comps.Length; ++b)
			{
				MonoBehaviour mb = comps[b] as MonoBehaviour;
				if ((object)mb != null && mb.mOnEnabled && mb.mMagic.onPostRender != null) Call(mb, mb.mMagic.onPostRender);
			}
		}

		Flush();
	}

	/// <summary>Destroys what Destroy marked; also run before a frame, for what input or a level load marked between frames.</summary>
	static void Flush ()
	{
		while (sDestroy.Count > 0)
		{
			Object[] dead = sDestroy.ToArray();
			sDestroy.Clear();
			for (int i = 0; i < dead.Length; ++i) Kill(dead[i]);
		}
	}

	static bool IsDone (Coroutine c) { return c.mDone; }

	/// <summary>Steps frames of the given length until 'seconds' have passed or Application.Quit was called.</summary>
	static public void Run (float seconds, float frame)
	{
		if (frame <= 0f) frame = 1f / 60f;

		for (double left = seconds; left > 1e-6 && !mQuit; )
		{
			float dt = (float)Math.Min(frame, left);
			Step(dt);
			left -= dt;
		}
	}

	/// <summary>Destroys every object (kept ones too); clears time, time scale, quit flag and level name.</summary>
	static public void Reset ()
	{
		GameObject[] all = sObjects.ToArray();
		for (int i = 0; i < all.Length; ++i) if ((object)all[i].mTrans.mParent == null) Kill(all[i]);
		sObjects.Clear();
		sBehaviours.Clear();
		sCameras.Clear();
		sParticles.Clear();
		sRoutines.Clear();
		sDestroy.Clear();
		mTime = mRealtime = mLevelTime = 0.0;
		mDelta = mUnscaledDelta = 0f;
		mTimeScale = 1f;
		mFrame = 0;
		mLevel = "";
		mQuit = false;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Application.targetFrameRate = -1;
		Random.mRand = new System.Random(0);
		PlayerPrefs.Forget();
	}

	static internal void LoadLevel (string name)
	{
		GameObject[] all = sObjects.ToArray();

		for (int i = 0; i < all.Length; ++i)
		{
			GameObject go = all[i];
			if (!go.mDestroyed && (object)go.mTrans.mParent == null && !go.mKeep) Kill(go);
		}
		mLevel = name;
		mLevelTime = 0.0;
		if (levelBuilder != null) levelBuilder(name);
	}

	static internal void Print (string text) { if (output != null) output(text); }

	static internal void LogException (Exception ex, MonoBehaviour mb, string where)
	{
		string type = ((object)mb != null) ? mb.GetType().Name : "?";
		Print("Exception in " + type + "." + where + ": " + ex);
	}

	static internal object Call (MonoBehaviour mb, MethodInfo mi, object[] args = null)
	{
		if (mi == null) return null;

		try
		{
			return mi.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
		catch (Exception ex)
		{
			LogException(ex, mb, mi.Name);
			return null;
		}
	}

	static void Start (MonoBehaviour b)
	{
		b.mStarted = true;
		IEnumerator e = Call(b, b.mMagic.start) as IEnumerator;
		if (e != null) b.StartCoroutine(e);
	}

	static internal void Wake (MonoBehaviour mb)
	{
		if (!mb.mAwake)
		{
			mb.mAwake = true;
			Call(mb, mb.mMagic.awake);
		}

		if (!mb.mOnEnabled && mb.mEnabled && !mb.mDestroyed && mb.mGo.activeInHierarchy)
		{
			mb.mOnEnabled = true;
			Call(mb, mb.mMagic.onEnable);
		}
	}

	static internal void Refresh (GameObject go)
	{
		if (go.mDestroyed) return;
		Component[] comps = go.mComps.ToArray();

		for (int i = 0; i < comps.Length; ++i)
		{
			MonoBehaviour mb = comps[i] as MonoBehaviour;
			if ((object)mb == null || mb.mDestroyed) continue;

			if (go.activeInHierarchy)
			{
				Wake(mb);
			}
			else
			{
				mb.StopAllCoroutines();

				if (mb.mOnEnabled)
				{
					mb.mOnEnabled = false;
					Call(mb, mb.mMagic.onDisable);
				}
			}
		}

		Transform[] children = go.mTrans.mChildren.ToArray();
		for (int i = 0; i < children.Length; ++i) Refresh(children[i].mGo);
	}

	static internal void Kill (Object obj)
	{
		if (obj.mDestroyed) return;
		GameObject go = obj as GameObject;
		Component comp = obj as Component;

		if (go != null)
		{
			Component[] comps = go.mComps.ToArray();
			for (int i = 0; i < comps.Length; ++i) if (!(comps[i] is Transform)) Kill(comps[i]);
			Transform[] children = go.mTrans.mChildren.ToArray();
			for (int i = 0; i < children.Length; ++i) Kill(children[i].mGo);
			Transform p = go.mTrans.mParent;
			if ((object)p != null) p.mChildren.Remove(go.mTrans);
			sObjects.Remove(go);
			go.mTrans.mDestroyed = true;
		}
		else if (comp != null)
		{
			MonoBehaviour mb = comp as MonoBehaviour;

			if ((object)mb != null)
			{
				if (mb.mOnEnabled)
				{
					mb.mOnEnabled = false;
					Call(mb, mb.mMagic.onDisable);
				}
				mb.StopAllCoroutines();
				if (mb.mAwake) Call(mb, mb.mMagic.onDestroy);
				sBehaviours.Remove(mb);
			}
			comp.OnDetach();
			comp.mGo.mComps.Remove(comp);
		}
		obj.mDestroyed = true;
	}

	static internal void Send (GameObject go, string method, object value, bool hasValue)
	{
		if (go.mDestroyed || !go.activeInHierarchy) return;
		Component[] comps = go.mComps.ToArray();

		for (int i = 0; i < comps.Length; ++i)
		{
			MonoBehaviour mb = comps[i] as MonoBehaviour;
			if ((object)mb == null || mb.mDestroyed) continue;
			MethodInfo[] ms = Magic.Methods(mb.GetType(), method);
			MethodInfo pick = null, none = null;

			for (int m = 0; m < ms.Length && pick == null; ++m)
			{
				ParameterInfo[] ps = ms[m].GetParameters();
				if (ps.Length == 0) { if (none == null) none = ms[m]; }
				else if (hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					pick = ms[m];
			}

			if (pick != null) Call(mb, pick, new object[] { value });
			else if (none != null) Call(mb, none);
		}
	}
}

/// <summary>
/// Frame time, advanced only by EngineLoop.Step.
/// </summary>

static public class Time
{
	/// <summary>Scaled time since the start.</summary>
	static public float time { get { return (float)EngineLoop.mTime; } }

	/// <summary>Scaled length of this frame.</summary>
	static public float deltaTime { get { return EngineLoop.mDelta; } }

	/// <summary>Real length of this frame.</summary>
	static public float unscaledDeltaTime { get { return EngineLoop.mUnscaledDelta; } }

	/// <summary>Speed of scaled time; 0 stops it (and WaitForSeconds).</summary>
	static public float timeScale { get { return EngineLoop.mTimeScale; } set { EngineLoop.mTimeScale = Math.Max(0f, value); } }

	/// <summary>Real time since the start.</summary>
	static public float realtimeSinceStartup { get { return (float)EngineLoop.mRealtime; } }

	/// <summary>Scaled time since the last level load.</summary>
	static public float timeSinceLevelLoad { get { return (float)EngineLoop.mLevelTime; } }
}

/// <summary>
/// How the device reaches the internet.
/// </summary>

public enum NetworkReachability
{
	NotReachable,
	ReachableViaCarrierDataNetwork,
	ReachableViaLocalAreaNetwork,
}

/// <summary>
/// The running program.
/// </summary>

static public class Application
{
	/// <summary>Requested frame rate (kept, not enforced).</summary>
	static public int targetFrameRate = -1;

	/// <summary>Reachability of the internet: the setting UNITY_INTERNET_REACHABILITY (default: local area network); a test may set it.</summary>
	static public NetworkReachability internetReachability = Reachability(Environment.GetEnvironmentVariable("UNITY_INTERNET_REACHABILITY"));

	static NetworkReachability Reachability (string setting)
	{
		NetworkReachability r;
		return Enum.TryParse(setting, out r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>Always true.</summary>
	static public bool isPlaying { get { return true; } }

	/// <summary>Name of the last level loaded.</summary>
	static public string loadedLevelName { get { return EngineLoop.mLevel; } }

	/// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the named level.</summary>
	static public void LoadLevel (string name) { EngineLoop.LoadLevel(name); }

	/// <summary>Asks the frame loop to end.</summary>
	static public void Quit () { EngineLoop.mQuit = true; }

	/// <summary>Prints the address (no browser is opened).</summary>
	static public void OpenURL (string url) { EngineLoop.Print("OpenURL: " + url); }
}

/// <summary>
/// The screen: a fixed 1280 x 720.
/// </summary>

static public class Screen
{
	/// <summary>Full-screen flag (kept).</summary>
	static public bool fullScreen;

	/// <summary>Width in pixels.</summary>
	static public int width { get { return 1280; } }

	/// <summary>Height in pixels.</summary>
	static public int height { get { return 720; } }
}

/// <summary>
/// Messages, printed through EngineLoop.output.
/// </summary>

static public class Debug
{
	/// <summary>Prints a message.</summary>
	static public void Log (object message) { EngineLoop.Print(message == null ? "Null" : message.ToString()); }

	/// <summary>Prints a warning.</summary>
	static public void LogWarning (object message) { EngineLoop.Print("Warning: " + message); }

	/// <summary>Prints an error.</summary>
	static public void LogError (object message) { EngineLoop.Print("Error: " + message); }
}
