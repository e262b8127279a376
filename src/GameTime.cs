using UnityEngine;

/// <summary>
/// Game clock: counts the seconds of a running game (it stops while the game is paused or over), plus real time.
/// </summary>

static public class GameTime
{
	static float mElapsed = 0f;
	static float mStart = 0f;
	static bool mRunning = false;

	/// <summary>
	/// Seconds the game has been running (scaled time, so a pause stops it).
	/// </summary>

	static public float time { get { return mRunning ? mElapsed + (Time.time - mStart) : mElapsed; } }

	/// <summary>
	/// Real time since the application started, unaffected by pausing.
	/// </summary>

	static public float realTime { get { return Time.realtimeSinceStartup; } }

	/// <summary>
	/// Real length of the last frame, unaffected by pausing.
	/// </summary>

	static public float realDelta { get { return Time.unscaledDeltaTime; } }

	/// <summary>
	/// Game time when the local player joined a faction.
	/// </summary>

	static public float joined = 0f;

	/// <summary>
	/// Start (or resume) the clock.
	/// </summary>

	static public void Start () { if (!mRunning) { mStart = Time.time; mRunning = true; } }

	/// <summary>
	/// Stop the clock, keeping its time.
	/// </summary>

	static public void Stop () { if (mRunning) { mElapsed += Time.time - mStart; mRunning = false; } }

	/// <summary>
	/// Stop the clock and set it back to zero.
	/// </summary>

	static public void Reset () { mElapsed = 0f; mRunning = false; joined = 0f; }
}
