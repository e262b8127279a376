using UnityEngine;
using CodeStage.AntiCheat.Detectors;

/// <summary>
/// Basic anti-cheat script will detect a few common exploits.
/// </summary>

public class GenericAntiCheat : MonoBehaviour
{
	static GenericAntiCheat mInst = null;

	/// <summary>
	/// Only the first instance is kept; it starts the detectors, which quit the application when cheating is found.
	/// Any further instances are destroyed.
	/// </summary>

	void Awake ()
	{
		// Only the first instance survives scene loads, so the detectors are started once per run.
		if (mInst == null)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);

			// Both detectors react to a detection the same way, by quitting the application.
			ObscuredCheatingDetector.StartDetection(delegate()
			{
				Application.Quit();
			});

			SpeedHackDetector.StartDetection(delegate()
			{
				Application.Quit();
			});
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clear the instance pointer.
	/// </summary>

	void OnDestroy () { if (mInst == this) mInst = null; }
}
