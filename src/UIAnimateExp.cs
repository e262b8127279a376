/*
 * Shows the player's level, title, experience and progress bar, and can animate the bar from the
 * starting experience up to the current experience. AnimateExp sets the range and starts Update,
 * which fills one bar per second of real time. Each full bar rolls into the next level with an
 * animation, and the fill stops at the progress into the final level.
 */
using UnityEngine;

/// <summary>
/// Animates the experience slider.
/// </summary>

public class UIAnimateExp : MonoBehaviour
{
	public UISlider slider;
	public UILabel label;
	public UILabel title;
	public Animation anim;
	public UILabel expLabel;

	bool mStarted = false;
	int mStart = 0;
	int mEnd = 0;
	float mTargetValue = 0f;

	void Awake ()
	{
		slider.value = 0f;
		label.text = "";
		title.text = "";
	}

	void OnEnable () { Set(PlayerProfile.experience); }

	void AnimateExp ()
	{
		mStarted = true;
		// Starting at 120000 gives mStart 2.
		mStart = PlayerProfile.startingExperience / PlayerProfile.expPerLevel;
		mEnd = PlayerProfile.level;
		mTargetValue = PlayerProfile.GetProgressToNextLevel(PlayerProfile.experience);
		Set(PlayerProfile.startingExperience);
	}

	void Set (int exp)
	{
		label.text = PlayerProfile.GetLevelByExp(exp).ToString();
		title.text = PlayerProfile.GetTitleByExp(exp);
		slider.value = PlayerProfile.GetProgressToNextLevel(exp);
		if (expLabel != null) expLabel.text = exp.ToString("#,##0");
	}

	void Update ()
	{
		if (!mStarted) return;

		float t = GameTime.realDelta;
		float val = slider.value;
		val += t;

		if (mStart != mEnd)
		{
			if (val < 1f)
			{
				slider.value = val;

				if (expLabel != null)
				{
					// Shown experience is (mStart + fill) × expPerLevel. For example, mStart 2 at half a
					// bar gives 125,000.
					int exp = Mathf.RoundToInt((mStart + val) * PlayerProfile.expPerLevel);
					expLabel.text = exp.ToString("#,##0");
				}
			}
			else
			{
				// Each full bar advances one level, and the shown level is mStart + 1.
				mStart++;
				slider.value = 0f;
				label.text = (mStart + 1).ToString();
				title.text = PlayerProfile.GetTitle(mStart);
				if (expLabel != null) expLabel.text = (mStart * PlayerProfile.expPerLevel).ToString("#,##0");
				anim.Play();
			}
		}
		else
		{
			if (val < mTargetValue)
			{
				slider.value = val;
			}
			else
			{
				// The last level clamps exactly to the target, and clearing mStarted ends the
				// animation.
				slider.value = mTargetValue;
				mStarted = false;
			}
		}
	}
}
