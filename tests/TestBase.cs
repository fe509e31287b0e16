using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own PlayerPrefs file and starts the example's host on a clean engine.</summary>
public abstract class TestBase : IDisposable
{
	protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".json");

	// The reset drops the engine and the prefs the last test left in memory, so this test reads and writes its own file alone.
	protected TestBase() { Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsPath); PlayerLoop.Reset(); }

	public void Dispose() { if (File.Exists(prefsPath)) File.Delete(prefsPath); }

	/// <summary>Runs example commands, one a line; returns what they printed.</summary>
	protected string Run(params string[] lines) => string.Join("\n", lines.SelectMany(Host.Exec));

	protected string Shown() => string.Join("\n", Host.Show());

	protected static T Get<T>(string path) where T : Component => Host.Find(path).GetComponent<T>();

	protected static string Text(string path) => Get<UILabel>(path).text;
}
