/*
 * Each frame keeps the target's active state, and this object's collider if it has one, matching
 * activeState; Start applies it at once.
 */
using UnityEngine;

public class SetActiveProperty : MonoBehaviour
{
	public GameObject target;
	public bool activeState = true;

	Collider mCol;

	void Awake ()
	{
		mCol = collider;
	}

	void Start ()
	{
		Update();
	}

	void Update ()
	{
		if (target.activeSelf != activeState)
		{
			target.SetActive(activeState);
			if (mCol != null) mCol.enabled = activeState;
		}
	}
}
