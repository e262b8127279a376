/*
 * Pools one-shot particle effects per prefab. Play reuses an inactive instance cloned from the
 * same prefab, or else instantiates a new one, and emits a single particle in the given color.
 * Update hides each instance once its system stops, which returns it to the pool.
 */
using UnityEngine;
using TNet;

[RequireComponent(typeof(ParticleSystem))]
public class OneShotEmitter : MonoBehaviour
{
	GameObject mPrefab;

	static List<OneShotEmitter> mList = new List<OneShotEmitter>();
	ParticleSystem mSys;
	bool mActive = false;

	void Awake ()
	{
		mSys = particleSystem;
		mList.Add(this);
	}

	void Update ()
	{
		if (mSys.isStopped)
		{
			mActive = false;
			gameObject.SetActive(false);
		}
	}

	static public void Play (GameObject prefab, Vector3 pos, Color color)
	{
		int i = mList.size;

		// Walks backwards so that RemoveAt on destroyed entries does not skip the next item.
		while (i > 0)
		{
			OneShotEmitter ins = mList[--i];

			if (ins == null)
			{
				mList.RemoveAt(i);
			}
			else if (ins.mPrefab == prefab && !ins.mActive)
			{
				GameObject go = ins.gameObject;
				go.transform.position = pos;
				ins.mActive = true;
				ins.mSys.startColor = color;
				go.SetActive(true);
				ins.mSys.Play();
				ins.mSys.Emit(1);
				return;
			}
		}

		// The clone's Awake adds it to the shared list, so later calls can reuse it.
		GameObject clone = GameObject.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
		OneShotEmitter script = clone.GetComponent<OneShotEmitter>();
		script.mPrefab = prefab;
		script.mActive = true;
		script.mSys.startColor = color;
		script.mSys.loop = false;
		script.mSys.Play();
		script.mSys.Emit(1);
	}
}
