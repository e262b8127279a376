// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Globalization;

namespace UnityEngine;

/// <summary>
/// 2D vector.
/// </summary>

public struct Vector2
{
	/// <summary>Components.</summary>
	public float x, y;

	/// <summary>Vector of the given components.</summary>
	public Vector2 (float x, float y) { this.x = x; this.y = y; }

	/// <summary>(0, 0)</summary>
	static public Vector2 zero { get { return new Vector2(0f, 0f); } }

	/// <summary>Length.</summary>
	public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

	/// <summary>Sum.</summary>
	static public Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }

	/// <summary>Difference.</summary>
	static public Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

	/// <summary>Scaling.</summary>
	static public Vector2 operator * (Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

	/// <summary>Nearly equal.</summary>
	static public bool operator == (Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }

	/// <summary>Not nearly equal.</summary>
	static public bool operator != (Vector2 a, Vector2 b) { return !(a == b); }

	/// <summary>Drops z.</summary>
	static public implicit operator Vector2 (Vector3 v) { return new Vector2(v.x, v.y); }

	/// <summary>Adds z = 0.</summary>
	static public implicit operator Vector3 (Vector2 v) { return new Vector3(v.x, v.y, 0f); }

}

/// <summary>
/// 3D vector.
/// </summary>

public struct Vector3
{
	/// <summary>Components.</summary>
	public float x, y, z;

	/// <summary>Vector of the given components.</summary>
	public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	/// <summary>(0, 0, 0)</summary>
	static public Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

	/// <summary>(1, 1, 1)</summary>
	static public Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

	/// <summary>(0, 1, 0)</summary>
	static public Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

	/// <summary>(0, 0, 1)</summary>
	static public Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

	/// <summary>(1, 0, 0)</summary>
	static public Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

	/// <summary>Length.</summary>
	public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

	/// <summary>Squared length.</summary>
	public float sqrMagnitude { get { return x * x + y * y + z * z; } }

	/// <summary>Same direction, length 1 (zero if too short).</summary>
	public Vector3 normalized
	{
		get
		{
			float m = magnitude;
			return (m > 1e-5f) ? this / m : zero;
		}
	}

	/// <summary>Makes the vector length 1 (zero if too short).</summary>
	public void Normalize () { this = normalized; }

	/// <summary>Distance between two points.</summary>
	static public float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }

	/// <summary>Linear interpolation, t clamped to 0..1.</summary>
	static public Vector3 Lerp (Vector3 a, Vector3 b, float t)
	{
		t = Mathf.Clamp01(t);
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	/// <summary>Dot product.</summary>
	static public float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

	/// <summary>Cross product.</summary>
	static public Vector3 Cross (Vector3 a, Vector3 b)
	{
		return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}

	/// <summary>Component-wise product.</summary>
	static public Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

	/// <summary>Angle in degrees between two directions.</summary>
	static public float Angle (Vector3 a, Vector3 b)
	{
		double m = Math.Sqrt((double)a.sqrMagnitude * b.sqrMagnitude);
		if (m < 1e-15) return 0f;
		double c = Math.Max(-1.0, Math.Min(1.0, Dot(a, b) / m));
		return (float)(Math.Acos(c) * 180.0 / Math.PI);
	}

	/// <summary>Component-wise minimum.</summary>
	static public Vector3 Min (Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }

	/// <summary>Component-wise maximum.</summary>
	static public Vector3 Max (Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

	/// <summary>Sum.</summary>
	static public Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

	/// <summary>Difference.</summary>
	static public Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

	/// <summary>Negation.</summary>
	static public Vector3 operator - (Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }

	/// <summary>Scaling.</summary>
	static public Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

	/// <summary>Scaling.</summary>
	static public Vector3 operator * (float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }

	/// <summary>Scaling.</summary>
	static public Vector3 operator / (Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

	/// <summary>Nearly equal.</summary>
	static public bool operator == (Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }

	/// <summary>Not nearly equal.</summary>
	static public bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

	/// <summary>"(x, y, z)"</summary>
	public override string ToString () { return "(" + Mathf.F(x) + ", " + Mathf.F(y) + ", " + Mathf.F(z) + ")"; }
}

/// <summary>
/// 4D vector.
/// </summary>

public struct Vector4
{
	/// <summary>Components.</summary>
	public float x, y, z, w;
}

/// <summary>
/// Rotation.
/// </summary>

public struct Quaternion
{
	/// <summary>Components.</summary>
	public float x, y, z, w;

	/// <summary>Quaternion of the given components.</summary>
	public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	/// <summary>No rotation.</summary>
	static public Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

	/// <summary>Rotation by z, then x, then y degrees.</summary>
	static public Quaternion Euler (float x, float y, float z)
	{
		double d = Math.PI / 360.0;
		Quaternion qx = new Quaternion((float)Math.Sin(x * d), 0f, 0f, (float)Math.Cos(x * d));
		Quaternion qy = new Quaternion(0f, (float)Math.Sin(y * d), 0f, (float)Math.Cos(y * d));
		Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(z * d), (float)Math.Cos(z * d));
		return qy * qx * qz;
	}

	/// <summary>Rotation looking along 'forward' with up as close to world up as possible.</summary>
	static public Quaternion LookRotation (Vector3 forward) { return LookRotation(forward, Vector3.up); }

	/// <summary>Rotation looking along 'forward' with the given up.</summary>
	static public Quaternion LookRotation (Vector3 forward, Vector3 up)
	{
		Vector3 f = forward.normalized;
		if (f.sqrMagnitude < 1e-10f) return identity;
		Vector3 r = Vector3.Cross(up, f).normalized;
		if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(Math.Abs(f.x) < 0.9f ? Vector3.right : Vector3.forward, f).normalized;
		Vector3 u = Vector3.Cross(f, r);
		float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
		float tr = m00 + m11 + m22;
		float s;

		if (tr > 0f)
		{
			s = (float)Math.Sqrt(tr + 1f) * 2f;
			return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
		}
		if (m00 > m11 && m00 > m22)
		{
			s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
			return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
		}
		if (m11 > m22)
		{
			s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
			return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
		}
		s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
		return new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
	}

	/// <summary>Spherical interpolation, t clamped to 0..1.</summary>
	static public Quaternion Slerp (Quaternion a, Quaternion b, float t)
	{
		t = Mathf.Clamp01(t);
		double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		if (dot < 0.0)
		{
			dot = -dot;
			b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
		}

		double ka = 1.0 - t, kb = t;

		if (dot < 0.9995)
		{
			double th = Math.Acos(dot), sn = Math.Sin(th);
			ka = Math.Sin((1.0 - t) * th) / sn;
			kb = Math.Sin(t * th) / sn;
		}

		Quaternion q = new Quaternion((float)(a.x * ka + b.x * kb), (float)(a.y * ka + b.y * kb),
			(float)(a.z * ka + b.z * kb), (float)(a.w * ka + b.w * kb));
		float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
		return (n > 0f) ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : identity;
	}

	/// <summary>Reverse rotation.</summary>
	static public Quaternion Inverse (Quaternion q)
	{
		float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
		if (n <= 0f) return identity;
		return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
	}

	/// <summary>Rotation b followed by rotation a.</summary>
	static public Quaternion operator * (Quaternion a, Quaternion b)
	{
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}

	/// <summary>Rotated vector.</summary>
	static public Vector3 operator * (Quaternion q, Vector3 v)
	{
		Vector3 u = new Vector3(q.x, q.y, q.z);
		Vector3 t = Vector3.Cross(u, v) * 2f;
		return v + t * q.w + Vector3.Cross(u, t);
	}
}

/// <summary>
/// Math helpers.
/// </summary>

static public class Mathf
{
	/// <summary>Pi.</summary>
	public const float PI = 3.14159274f;

	/// <summary>Degrees to radians.</summary>
	public const float Deg2Rad = 0.0174532924f;

	static internal string F (float f) { return f.ToString("F1", CultureInfo.InvariantCulture); }

	/// <summary>Sine.</summary>
	static public float Sin (float f) { return (float)Math.Sin(f); }

	/// <summary>Cosine.</summary>
	static public float Cos (float f) { return (float)Math.Cos(f); }

	/// <summary>Square root.</summary>
	static public float Sqrt (float f) { return (float)Math.Sqrt(f); }

	/// <summary>Absolute value.</summary>
	static public float Abs (float f) { return Math.Abs(f); }

	/// <summary>Smaller value.</summary>
	static public float Min (float a, float b) { return (a < b) ? a : b; }

	/// <summary>Smaller value.</summary>
	static public int Min (int a, int b) { return (a < b) ? a : b; }

	/// <summary>Larger value.</summary>
	static public float Max (float a, float b) { return (a > b) ? a : b; }

	/// <summary>Larger value.</summary>
	static public int Max (int a, int b) { return (a > b) ? a : b; }

	/// <summary>Nearest whole number (halves to even).</summary>
	static public float Round (float f) { return (float)Math.Round(f); }

	/// <summary>Nearest integer (halves to even).</summary>
	static public int RoundToInt (float f) { return (int)Math.Round(f); }

	/// <summary>Largest integer not above f.</summary>
	static public int FloorToInt (float f) { return (int)Math.Floor(f); }

	/// <summary>Value kept within min..max.</summary>
	static public int Clamp (int value, int min, int max) { return (value < min) ? min : (value > max) ? max : value; }

	/// <summary>Value kept within 0..1.</summary>
	static public float Clamp01 (float value) { return (value < 0f) ? 0f : (value > 1f) ? 1f : value; }

	/// <summary>Linear interpolation, t clamped to 0..1.</summary>
	static public float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01(t); }
}

/// <summary>
/// Random numbers (seeded with 0 at the start and by EngineLoop.Reset, so runs repeat).
/// </summary>

static public class Random
{
	static internal System.Random mRand = new System.Random(0);

	/// <summary>Random float in min..max.</summary>
	static public float Range (float min, float max) { return min + (float)mRand.NextDouble() * (max - min); }
}
