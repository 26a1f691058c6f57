using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: points the stand-in engine at the shipped assets and the data folder (GAME_DATA_PATH, by default
/// "Game" under the local application data), then plays the commands read from standard input.
/// </summary>
public static class Program
{
	public static int Main()
	{
		string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		if (string.IsNullOrEmpty(dataDir))
			dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
		EngineHost.Boot(Path.Combine(AppContext.BaseDirectory, "Assets"), dataDir);
		GameLayouts.Register();
		SceneManager.LoadScene(SceneService.START_SCENE);
		return EngineHost.RunCommands(Console.In);
	}
}
