using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Plays the start (Player) in its own process, as a player would: the commands go to its standard
/// input, one a line, and what it printed comes back. Each run gets a fresh data folder unless one
/// is given, so a later run can continue from an earlier one's saves and settings.
/// </summary>
public static class PlayerRun
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string commands, string dataDir = null)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.Environment["GAME_DATA_PATH"] = dataDir ?? NewDataDir();
		using (Process process = Process.Start(info))
		{
			System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
			System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
			process.StandardInput.Write(commands.Replace("\r", ""));
			process.StandardInput.Close();
			if (!process.WaitForExit(120000))
			{
				process.Kill(true);
				throw new TimeoutException("Player did not end:\n" + output.Result);
			}
			if (process.ExitCode != 0)
				throw new Exception("Player exited with " + process.ExitCode + ":\n" + output.Result + "\n" + error.Result);
			return output.Result;
		}
	}

	public const string ZPresses = "key Z\nkey Z\nkey Z\nkey Z\nkey Z\nkey Z\nkey Z\nkey Z\n";

	/// <summary>
	/// What each "screen" command printed, in order.
	/// </summary>
	public static string[] Screens(string output)
	{
		return output.Replace("\r", "").Split("> screen\n").Skip(1).Select(s => s.Split("\n> ")[0] + "\n").ToArray();
	}

	/// <summary>
	/// What was printed from the first echo of command on.
	/// </summary>
	public static string From(string output, string command)
	{
		string text = output.Replace("\r", "");
		int at = text.IndexOf("> " + command + "\n");
		Assert.True(at >= 0, "no command " + command);
		return text.Substring(at);
	}
}
