// Stand-in for the anti-cheat toolkit's detectors (CodeStage.AntiCheat.Detectors): each keeps its callback and calls it
// when it detects. The speed-hack one compares the machine's monotonic tick counter with its wall clock.

using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	/// <summary>
	/// Calls back when a tampered obscured value is reported (nothing in the game reports one).
	/// </summary>

	static public class ObscuredCheatingDetector
	{
		static Action mCallback;

		/// <summary>
		/// Keep the callback (replacing an earlier one).
		/// </summary>

		static public void StartDetection (Action callback) { mCallback = callback; }

		/// <summary>
		/// Test hook: report a tampered value, calling back if detection was started.
		/// </summary>

		static public void ReportTampering () { if (mCallback != null) mCallback(); }
	}

	/// <summary>
	/// Calls back when the monotonic tick counter and the wall clock disagree, as a hack of the process's timers makes
	/// them. Checked on the game's frames about once a real second; game time (Time.time) plays no part.
	/// </summary>

	static public class SpeedHackDetector
	{
		static Action mCallback;
		static SpeedHackWatch mWatch;

		/// <summary>
		/// Keep the callback (replacing an earlier one) and start the clock check on a kept hidden object.
		/// </summary>

		static public void StartDetection (Action callback)
		{
			mCallback = callback;

			if (mWatch == null)
			{
				GameObject go = new GameObject("_SpeedHackDetector");
				UnityEngine.Object.DontDestroyOnLoad(go);
				mWatch = go.AddComponent<SpeedHackWatch>();
			}
		}

		/// <summary>
		/// Test hook: report a speed hack, calling back if detection was started.
		/// </summary>

		static public void ReportSpeedHack () { if (mCallback != null) mCallback(); }
	}

	/// <summary>
	/// Compares the two clocks once either has advanced a second; more than 0.4 s apart (one ran at least ~1.7 times as
	/// fast as the other, or the wall clock jumped) is a detection.
	/// </summary>

	class SpeedHackWatch : MonoBehaviour
	{
		long mTicks;
		DateTime mWall;

		void Awake () { Mark(); }

		void Mark ()
		{
			mTicks = System.Diagnostics.Stopwatch.GetTimestamp();
			mWall = DateTime.UtcNow;
		}

		void Update ()
		{
			double mono = (double)(System.Diagnostics.Stopwatch.GetTimestamp() - mTicks) / System.Diagnostics.Stopwatch.Frequency;
			double wall = (DateTime.UtcNow - mWall).TotalSeconds;
			if (mono < 1.0 && wall < 1.0) return;
			Mark();
			if (Math.Abs(mono - wall) > 0.4) SpeedHackDetector.ReportSpeedHack();
		}
	}
}
