using UnityEngine;
using System.Collections;

/// <summary>
/// Simple asynchronous web request: fetches a URL on a temporary object, then reports the result.
/// </summary>

public class GameWebRequest : MonoBehaviour
{
	public delegate void OnFinished (bool success, object param, string response);

	/// <summary>
	/// Start fetching the URL; the callback receives whether it succeeded and the response text.
	/// </summary>

	static public void Create (string url, OnFinished callback)
	{
		GameObject go = new GameObject("_GameWebRequest");
		DontDestroyOnLoad(go);
		GameWebRequest req = go.AddComponent<GameWebRequest>();
		req.StartCoroutine(req.Request(url, callback));
	}

	IEnumerator Request (string url, OnFinished callback)
	{
		WWW www = new WWW(url);
		yield return www;

		bool success = string.IsNullOrEmpty(www.error);
		string text = www.text;
		www.Dispose();

		if (callback != null) callback(success, null, text);
		Destroy(gameObject);
	}
}
