using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the game's tests: a fresh engine, server stand-ins and PlayerPrefs file per test, levels built
/// by the start's level builder, input delivered through the start's commands.
/// </summary>

public abstract class GameTest : IDisposable
{
	protected StringBuilder log = new StringBuilder();
	string mPrefs;

	protected GameTest ()
	{
		mPrefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", mPrefs);
		Environment.SetEnvironmentVariable("UNITY_WWW_BASE", null);
		EngineLoop.Reset();
		TNet.TNServer.Reset();
		Unibiller.Reset();
		CardDeck.list.Clear();
		EngineLoop.output = delegate(string s) { log.AppendLine(s); };
		LevelBuilder.Register();
	}

	public virtual void Dispose ()
	{
		EngineLoop.Reset();
		TNet.TNServer.Reset();
		ProfileServer.Stop();
		File.Delete(mPrefs);
	}

	/// <summary>Set PlayerPrefs strings ("Seed", "1234", ...) and load a level as the start does.</summary>
	protected void Load (string level, params string[] prefs)
	{
		for (int i = 0; i + 1 < prefs.Length; i += 2) PlayerPrefs.SetString(prefs[i], prefs[i + 1]);
		Program.Load(level);
	}

	/// <summary>Run one of the start's commands; fails the test if it is not understood or finds nothing.</summary>
	protected void Do (string command) { Assert.True(Program.Execute(command), command); }

	protected void Wait (float seconds) { EngineLoop.Run(seconds, Program.frame); }

	protected GameObject Find (string name) { return LevelBuilder.Find(name); }

	protected string Screen () { return Program.Show(); }
}
