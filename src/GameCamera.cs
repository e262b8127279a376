/*
 * Fits an orthographic camera to the star map. UpdateBounds builds a box from every star, or from
 * visited stars and their route neighbours when a player faction exists and showEverything is off,
 * and turns it into a target center and zoom. Update reruns it whenever the static boundsChanged
 * flag is set, as Galaxy does after placing stars, then eases toward the targets. A background
 * camera follows at a scaled position for parallax.
 */
using UnityEngine;

/// <summary>
/// Main game camera -- centers the view, sets zoom levels, etc.
/// </summary>

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour
{
	public Camera  background;
	public float   scale = 0.01f;

	Camera mCam;
	Transform mTrans;
	Transform mBackground;

	float mOriginalSize = 10f;

	float mTargetZoom;
	Vector3 mTargetPos;

	Bounds mBounds;
	bool mBoundsSet = false;
	float mLerpStrength = 0f;
	static public bool boundsChanged = true;

	void Awake ()
	{
		mCam = camera;
		mTrans = transform;
		mBackground = background.transform;
		mOriginalSize = background.orthographicSize;
		UICamera.genericEventHandler = gameObject;
		mTargetZoom = mCam.orthographicSize;
		mTargetPos = mTrans.position;
	}

	void Start ()
	{
		UpdateBounds();
		mTrans.position = mTargetPos;
		mCam.orthographicSize = mTargetZoom;
	}

	/// <summary>
	/// Automatically center and zoom on existing star systems.
	/// </summary>

	void UpdateBounds ()
	{
		mBoundsSet = false;

		if (GameFaction.playerControlled == null || GameManager.showEverything)
		{
			for (int i = 0; i < StarSystem.list.size; ++i)
			{
				StarSystem sys = StarSystem.list[i];

				if (!mBoundsSet)
				{
					mBoundsSet = true;
					mBounds = new Bounds(sys.position, Vector3.zero);
				}
				else
				{
					mBounds.Encapsulate(sys.position);
				}
			}
		}
		else
		{
			for (int i = 0; i < StarSystem.list.size; ++i)
			{
				StarSystem star = StarSystem.list[i];
				if (star.visitedByPlayer)
				{
					if (!mBoundsSet)
					{
						mBoundsSet = true;
						mBounds = new Bounds(star.position, Vector3.zero);
					}
					else mBounds.Encapsulate(star.position);

					for (int j = 0; j < star.routes.size; ++j)
					{
						StarSystem sys = star.routes[j].GetRemoteSystem(star);
						mBounds.Encapsulate(sys.position);
					}
				}
			}
		}

		// If no star qualifies, mBounds keeps its previous value.
		mTargetPos = mBounds.center;

		Vector3 ext = mBounds.extents;
		float bw = ext.x + 2f;
		float bh = ext.z + 2f;
		float aspect = bw / bh;
		float screenAspect = (float)Screen.width / Screen.height;
		// Orthographic size is half the view height, so the wider of the two fits wins. Example:
		// bw 20, bh 7 gives aspect 2.86 against 16:9 (1.78), so zoom is 7 × 2.86 / 1.78 ≈ 11.2.
		mTargetZoom = aspect > screenAspect ? bh * (aspect / screenAspect) : bh;
	}

	/// <summary>
	/// Update position and zoom of the camera.
	/// </summary>

	void Update ()
	{
		if (boundsChanged)
		{
			boundsChanged = false;
			UpdateBounds();
		}

		// Strength eases to zero while touches are active, so the camera stops pulling during
		// touch input and resumes smoothly.
		float targetLerp = (UICamera.touchCount == 0) ? 1f : 0f;
		mLerpStrength = Mathf.Lerp(mLerpStrength, targetLerp, GameTime.realDelta * 6f);

		mTrans.position = Vector3.Lerp(mTrans.position, mTargetPos, mLerpStrength * GameTime.realDelta * 2f);
		mCam.orthographicSize = Mathf.Lerp(mCam.orthographicSize, mTargetZoom, mLerpStrength * GameTime.realDelta);

		mBackground.position = mTrans.position * scale;
		// A small scale keeps the background near its original size, giving little zoom.
		background.orthographicSize = Mathf.Lerp(mOriginalSize, mCam.orthographicSize, scale);
	}
}
