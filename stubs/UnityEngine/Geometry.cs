// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;

namespace UnityEngine;

/// <summary>
/// RGBA color with float components 0..1.
/// </summary>

public struct Color
{
	/// <summary>Components.</summary>
	public float r, g, b, a;

	/// <summary>Opaque color.</summary>
	public Color (float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

	/// <summary>Color with alpha.</summary>
	public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

	/// <summary>Named colors.</summary>
	static public Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	/// <summary>Named colors.</summary>
	static public Color black { get { return new Color(0f, 0f, 0f, 1f); } }
	/// <summary>Named colors.</summary>
	static public Color red { get { return new Color(1f, 0f, 0f, 1f); } }
	/// <summary>Named colors.</summary>
	static public Color green { get { return new Color(0f, 1f, 0f, 1f); } }
	/// <summary>Named colors.</summary>
	static public Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

	/// <summary>Linear interpolation, t clamped to 0..1.</summary>
	static public Color Lerp (Color x, Color y, float t)
	{
		t = Mathf.Clamp01(t);
		return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}
}

/// <summary>
/// RGBA color with byte components.
/// </summary>

public struct Color32
{
	/// <summary>Components.</summary>
	public byte r, g, b, a;

	/// <summary>Color of the given components.</summary>
	public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

	static byte B (float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

	/// <summary>Float color to bytes.</summary>
	static public implicit operator Color32 (Color c) { return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }

	/// <summary>Byte color to floats.</summary>
	static public implicit operator Color (Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
}

/// <summary>
/// Axis-aligned box.
/// </summary>

public struct Bounds
{
	Vector3 mCenter, mExtents;

	/// <summary>Box of the given center and size.</summary>
	public Bounds (Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }

	/// <summary>Center.</summary>
	public Vector3 center { get { return mCenter; } set { mCenter = value; } }

	/// <summary>Half the size.</summary>
	public Vector3 extents { get { return mExtents; } set { mExtents = value; } }

	/// <summary>Smallest corner.</summary>
	public Vector3 min { get { return mCenter - mExtents; } }

	/// <summary>Largest corner.</summary>
	public Vector3 max { get { return mCenter + mExtents; } }

	/// <summary>Grows the box to hold the point.</summary>
	public void Encapsulate (Vector3 point)
	{
		Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
		mCenter = (lo + hi) * 0.5f;
		mExtents = (hi - lo) * 0.5f;
	}
}

/// <summary>
/// Ray: an origin and a direction of length 1.
/// </summary>

public struct Ray
{
	/// <summary>Start point.</summary>
	public Vector3 origin;

	/// <summary>Direction (length 1).</summary>
	public Vector3 direction;

	/// <summary>Ray from origin along direction (normalized).</summary>
	public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

	/// <summary>Point at the given distance along the ray.</summary>
	public Vector3 GetPoint (float distance) { return origin + direction * distance; }
}

/// <summary>
/// Plane: points p with Dot(normal, p) + distance = 0.
/// </summary>

public struct Plane
{
	/// <summary>Normal (length 1).</summary>
	public Vector3 normal;

	/// <summary>Distance from the origin.</summary>
	public float distance;

	/// <summary>Plane of the given normal and distance.</summary>
	public Plane (Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }

	/// <summary>Distance along the ray to the plane; false if the ray runs parallel or away from it.</summary>
	public bool Raycast (Ray ray, out float enter)
	{
		float vdot = Vector3.Dot(ray.direction, normal);
		float ndot = -Vector3.Dot(ray.origin, normal) - distance;

		if (Math.Abs(vdot) < 1e-6f)
		{
			enter = 0f;
			return false;
		}
		enter = ndot / vdot;
		return enter > 0f;
	}
}

/// <summary>
/// Result of a raycast.
/// </summary>

public struct RaycastHit
{
	/// <summary>Point hit.</summary>
	public Vector3 point { get; set; }
}

/// <summary>
/// Key of an animation curve.
/// </summary>

public struct Keyframe
{
	/// <summary>Time and value of the key, and its tangents.</summary>
	public float time, value, inTangent, outTangent;

	/// <summary>Key with flat tangents.</summary>
	public Keyframe (float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
}

/// <summary>
/// Curve through keys (Hermite between them, using the keys' tangents).
/// </summary>

public class AnimationCurve
{
	/// <summary>The keys, by time.</summary>
	public Keyframe[] keys;

	/// <summary>Curve through the given keys.</summary>
	public AnimationCurve (params Keyframe[] keys) { this.keys = (keys != null) ? keys : new Keyframe[0]; }

	/// <summary>Value of the curve at time t (held flat before the first and after the last key).</summary>
	public float Evaluate (float t)
	{
		int n = keys.Length;
		if (n == 0) return 0f;
		if (t <= keys[0].time) return keys[0].value;
		if (t >= keys[n - 1].time) return keys[n - 1].value;
		int i = 1;
		while (keys[i].time < t) ++i;
		Keyframe k0 = keys[i - 1], k1 = keys[i];
		float dt = k1.time - k0.time;
		if (dt <= 0f) return k1.value;
		float u = (t - k0.time) / dt, u2 = u * u, u3 = u2 * u;
		return (2f * u3 - 3f * u2 + 1f) * k0.value + (u3 - 2f * u2 + u) * dt * k0.outTangent +
			(-2f * u3 + 3f * u2) * k1.value + (u3 - u2) * dt * k1.inTangent;
	}
}
