// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Orthographic camera looking along its forward over the whole screen; draws nothing.
/// </summary>

public class Camera : Behaviour
{
	/// <summary>Half the view's height in world units.</summary>
	public float orthographicSize = 5f;

	/// <summary>Layers that receive events.</summary>
	public int eventMask = -1;

	/// <summary>Distance of the near plane, where rays from the screen start (may be negative).</summary>
	public float nearClipPlane = 0.3f;

	internal override void OnAttach () { EngineLoop.sCameras.Add(this); }
	internal override void OnDetach () { EngineLoop.sCameras.Remove(this); }

	/// <summary>First enabled camera on an active object tagged "MainCamera", or null.</summary>
	static public Camera main
	{
		get
		{
			List<Camera> list = EngineLoop.sCameras;

			for (int i = 0; i < list.Count; ++i)
			{
				Camera c = list[i];
				if (!c.mDestroyed && c.mEnabled && c.mGo.tag == "MainCamera" && c.mGo.activeInHierarchy) return c;
			}
			return null;
		}
	}

	float viewHeight { get { return orthographicSize * 2f; } }
	float viewWidth { get { return orthographicSize * 2f * Screen.width / Screen.height; } }

	/// <summary>World point to viewport (0..1 across the view; z is the distance along the view).</summary>
	public Vector3 WorldToViewportPoint (Vector3 p)
	{
		Transform t = transform;
		Vector3 v = Quaternion.Inverse(t.rotation) * (p - t.position);
		return new Vector3(v.x / viewWidth + 0.5f, v.y / viewHeight + 0.5f, v.z);
	}

	/// <summary>Viewport point to pixels.</summary>
	public Vector3 ViewportToScreenPoint (Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }

	/// <summary>Ray from the screen point (pixels) along the camera's forward.</summary>
	public Ray ScreenPointToRay (Vector3 p)
	{
		Transform t = transform;
		Quaternion r = t.rotation;
		Vector3 o = new Vector3((p.x / Screen.width - 0.5f) * viewWidth, (p.y / Screen.height - 0.5f) * viewHeight, 0f);
		return new Ray(t.position + r * o + r * Vector3.forward * nearClipPlane, r * Vector3.forward);
	}
}

/// <summary>
/// Animation: Play starts nothing visible (ActiveAnimation times a play); nothing moves.
/// </summary>

public class Animation : Behaviour
{
	/// <summary>Starts the (invisible) animation.</summary>
	public bool Play () { return true; }
}

/// <summary>
/// Collider (no physics).
/// </summary>

public class Collider : Component
{
	/// <summary>Whether the collider takes part.</summary>
	public bool enabled = true;
}

/// <summary>Box collider (no physics).</summary>
public class BoxCollider : Collider { }

/// <summary>Sphere collider (no physics).</summary>
public class SphereCollider : Collider { }

/// <summary>
/// Renderer (draws nothing).
/// </summary>

public class Renderer : Component
{
	/// <summary>The material (kept).</summary>
	public Material material;
}

/// <summary>
/// Audio listener (no sound).
/// </summary>

public class AudioListener : Behaviour { }

/// <summary>
/// Sound clip (a blank placeholder).
/// </summary>

public class AudioClip : Object { }

/// <summary>
/// Material (a blank placeholder).
/// </summary>

public class Material : Object
{
	/// <summary>Would set up drawing; does nothing.</summary>
	public bool SetPass (int pass) { return true; }
}

/// <summary>
/// Text file asset.
/// </summary>

public class TextAsset : Object
{
	string mText;

	/// <summary>Stand-in: an asset holding the given text.</summary>
	public TextAsset (string text) { mText = text; }

	/// <summary>The text.</summary>
	public string text { get { return mText; } }
}

/// <summary>
/// Counts particles: Emit, and emissionRate per scaled second while playing; each dies after startLifetime.
/// It plays from the start; without loop it stops emitting 5 s after Play. Nothing is drawn.
/// </summary>

public class ParticleSystem : Component
{
	/// <summary>Keeps playing (true) or stops after its 5-second duration.</summary>
	public bool loop = true;

	/// <summary>Whether particles are emitted while playing.</summary>
	public bool enableEmission = true;

	/// <summary>Particles per second.</summary>
	public float emissionRate = 10f;

	/// <summary>Seconds a particle lives.</summary>
	public float startLifetime = 5f;

	/// <summary>Color of new particles.</summary>
	public Color startColor = Color.white;

	[NonSerialized] bool mPlaying = true;
	[NonSerialized] double mStart = -1.0, mAcc;
	[NonSerialized] List<double> mDeath = new List<double>();
	[NonSerialized] List<int> mCount = new List<int>();
	[NonSerialized] int mTotal;

	internal override void OnAttach () { EngineLoop.sParticles.Add(this); }
	internal override void OnDetach () { EngineLoop.sParticles.Remove(this); }

	internal void Simulate ()
	{
		if (mStart < 0.0) mStart = EngineLoop.mTime;

		if (mPlaying)
		{
			if (enableEmission && emissionRate > 0f)
			{
				mAcc += emissionRate * (double)EngineLoop.mDelta;
				int n = (int)mAcc;

				if (n > 0)
				{
					mAcc -= n;
					Emit(n);
				}
			}
			if (!loop && EngineLoop.mTime - mStart >= 5.0) mPlaying = false;
		}
		Prune();
	}

	void Prune ()
	{
		double now = EngineLoop.mTime;

		for (int i = mDeath.Count - 1; i >= 0; --i)
		{
			if (mDeath[i] <= now)
			{
				mTotal -= mCount[i];
				mDeath.RemoveAt(i);
				mCount.RemoveAt(i);
			}
		}
	}

	/// <summary>Number of live particles.</summary>
	public int particleCount { get { Prune(); return mTotal; } }

	/// <summary>True when not playing and no particle is left.</summary>
	public bool isStopped { get { return !mPlaying && particleCount == 0; } }

	/// <summary>True while particles live or more will be emitted.</summary>
	public bool IsAlive () { return particleCount > 0 || (mPlaying && enableEmission); }

	/// <summary>Starts playing.</summary>
	public void Play ()
	{
		mPlaying = true;
		mStart = EngineLoop.mTime;
	}

	/// <summary>Emits particles at once.</summary>
	public void Emit (int count)
	{
		if (count <= 0) return;
		mDeath.Add(EngineLoop.mTime + startLifetime);
		mCount.Add(count);
		mTotal += count;
	}
}

/// <summary>
/// Low-level drawing: does nothing.
/// </summary>

static public class GL
{
	/// <summary>Quad mode.</summary>
	public const int QUADS = 7;

	/// <summary>Begins drawing.</summary>
	static public void Begin (int mode) { }

	/// <summary>Ends drawing.</summary>
	static public void End () { }

	/// <summary>Sets the color.</summary>
	static public void Color (UnityEngine.Color c) { }

	/// <summary>Sets the texture coordinate.</summary>
	static public void TexCoord2 (float x, float y) { }

	/// <summary>Adds a vertex.</summary>
	static public void Vertex (Vector3 v) { }

	/// <summary>Adds a vertex.</summary>
	static public void Vertex3 (float x, float y, float z) { }
}

/// <summary>
/// Adding the script adds the required component first.
/// </summary>

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
	internal Type mType;

	/// <summary>Requires the given component type.</summary>
	public RequireComponent (Type type) { mType = type; }
}

/// <summary>
/// Hides a field in the editor (still serialized).
/// </summary>

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

/// <summary>
/// Runs the script in the editor (no effect here).
/// </summary>

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }
