// Stand-in for the Unity engine (UnityEngine): a plain replacement so the game's scripts run; it draws nothing.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

/// <summary>
/// Real HTTP GET on a background task; the URL's scheme, host and port are replaced by the setting UNITY_WWW_BASE
/// (unset: fails at once with "no network"). A coroutine yielding it waits up to 10 s for it at its next frame.
/// </summary>

public class WWW : IDisposable
{
	static HttpClient mClient = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

	string mText;
	string mError;
	volatile bool mDone;
	Task mTask;
	CancellationTokenSource mCancel;

	/// <summary>Starts a GET of the URL (redirected to UNITY_WWW_BASE).</summary>
	public WWW (string url)
	{
		string root = Environment.GetEnvironmentVariable("UNITY_WWW_BASE");

		if (string.IsNullOrEmpty(root))
		{
			Finish(null, "no network");
			return;
		}

		Uri uri;

		if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
		{
			Finish(null, "malformed URL");
			return;
		}

		string target = root.TrimEnd('/') + uri.PathAndQuery;
		mCancel = new CancellationTokenSource();
		mTask = Task.Run(() => Fetch(target, mCancel.Token));
	}

	async Task Fetch (string url, CancellationToken token)
	{
		try
		{
			using (HttpResponseMessage r = await mClient.GetAsync(url, token))
			{
				string body = await r.Content.ReadAsStringAsync(token);
				if (r.IsSuccessStatusCode) Finish(body, null);
				else Finish(body, (int)r.StatusCode + " " + r.ReasonPhrase);
			}
		}
		catch (Exception ex)
		{
			Finish(null, ex.Message);
		}
	}

	void Finish (string text, string error)
	{
		mText = text;
		mError = error;
		mDone = true;
	}

	internal void Wait ()
	{
		if (mDone || mTask == null) return;
		try { mTask.Wait(10000); }
		catch (Exception) { }
	}

	/// <summary>True once the answer (or the failure) is in.</summary>
	public bool isDone { get { return mDone; } }

	/// <summary>Error message, or null on success.</summary>
	public string error { get { return mDone ? mError : null; } }

	/// <summary>Body of the answer ("" until done).</summary>
	public string text { get { return (mDone && mText != null) ? mText : ""; } }

	/// <summary>Cancels the request if it is still running.</summary>
	public void Dispose ()
	{
		if (mCancel != null && !mDone) mCancel.Cancel();
	}

	/// <summary>URL-escapes a string.</summary>
	static public string EscapeURL (string s) { return Uri.EscapeDataString(s); }
}
