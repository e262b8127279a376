using UnityEngine;

/// <summary>
/// Keeps a single audio listener alive across levels and moves it along with the main camera.
/// </summary>

[RequireComponent(typeof(AudioListener))]
public class GameAudio : MonoBehaviour
{
	static GameAudio mInst;

	Transform mTrans;
	Transform mTarget;

	void Awake ()
	{
		// Only the first listener survives; duplicates that load with later scenes destroy
		// themselves.
		if (mInst == null)
		{
			mInst = this;
			mTrans = transform;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void LateUpdate ()
	{
		// The main camera is looked up again whenever the target is missing, for example after a
		// level change destroyed it.
		if (mTarget == null)
		{
			Camera cam = Camera.main;
			if (cam != null) mTarget = cam.transform;
		}
		if (mTarget != null && mTrans.position != mTarget.position)
		{
			mTrans.position = mTarget.position;
		}
	}
}
