// Stand-in for the game's profile web service (save.php, v4.php, export.php): a plain HTTP listener on this
// machine that keeps profiles in memory and answers ids. It checks no purchases and never grants the full version.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Profile web service stand-in; the game reaches it through the engine stand-in's UNITY_WWW_BASE setting.
/// </summary>

static public class ProfileServer
{
	/// <summary>
	/// Version that v4.php reports: the game's own (UIVersion.version) by default, so no update message is shown.
	/// </summary>

	static public int latestVersion = 160;

	/// <summary>
	/// While set, every request is answered with HTTP 500.
	/// </summary>

	static public bool fail = false;

	static HttpListener mListener;
	static Dictionary<int, NameValueCollection> mProfiles = new Dictionary<int, NameValueCollection>();
	static int mLastID = 0;

	/// <summary>
	/// Start listening on 127.0.0.1:port (0 = a free port) with no stored profiles; returns the base URL.
	/// </summary>

	static public string Start (int port)
	{
		Stop();

		if (port == 0)
		{
			TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
		}

		lock (mProfiles) { mProfiles.Clear(); mLastID = 0; }
		string url = "http://127.0.0.1:" + port;
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		mListener = listener;
		Thread thread = new Thread(delegate() { Listen(listener); });
		thread.IsBackground = true;
		thread.Start();
		return url;
	}

	/// <summary>
	/// Stop listening.
	/// </summary>

	static public void Stop ()
	{
		if (mListener != null)
		{
			mListener.Close();
			mListener = null;
		}
	}

	static void Listen (HttpListener listener)
	{
		for (;;)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); }
			catch (Exception) { return; }

			try
			{
				string text = fail ? null : Answer(ctx.Request);
				byte[] body = Encoding.UTF8.GetBytes(text ?? "error");
				ctx.Response.StatusCode = (text != null) ? 200 : (fail ? 500 : 404);
				ctx.Response.ContentType = "text/plain";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}
	}

	/// <summary>
	/// Answer a page by the last segment of its path; null for an unknown page.
	/// </summary>

	static string Answer (HttpListenerRequest req)
	{
		string path = req.Url.AbsolutePath;
		string page = path.Substring(path.LastIndexOf('/') + 1);
		NameValueCollection q = req.QueryString;
		int id = 0;
		int.TryParse(q["id"], out id);

		lock (mProfiles)
		{
			NameValueCollection p = null;
			if (id != 0) mProfiles.TryGetValue(id, out p);

			if (page == "save.php")
			{
				// A profile with an unknown id or another token is stored under a new id.
				if (p == null || p["t"] != q["t"])
				{
					id = ++mLastID;
					p = new NameValueCollection();
					mProfiles[id] = p;
				}
				foreach (string key in q.AllKeys) if (key != null && key != "id") p[key] = q[key];
				return id.ToString();
			}
			if (page == "v4.php") return latestVersion + "|1|";
			if (page == "export.php") return (p != null && q["token"] != null && p["t"] == q["token"]) ? id.ToString() : "";
		}
		return null;
	}
}
