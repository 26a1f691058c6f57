using System;
using System.IO;
using System.Text;
using UnityEngine;
using ObriTro;

/// <summary>
/// Logging front end. Messages go to the console; those logged with keep set (the default) are also
/// held until SaveLog appends them to the log file under LocalPath.LogPath.
/// </summary>
public static class D
{
	private static readonly StringBuilder s_kept = new StringBuilder();

	public static void Log(object message, bool keep = true)
	{
		Debug.Log(message);
		Keep("LOG", message, keep);
	}

	public static void Warn(object message, bool keep = true)
	{
		Debug.LogWarning(message);
		Keep("WARN", message, keep);
	}

	public static void Error(object message, bool keep = true)
	{
		Debug.LogError(message);
		Keep("ERROR", message, keep);
	}

	public static void LogPurchaseInfo(string message)
	{
		Debug.Log(message);
		Keep("PURCHASE", message, true);
	}

	private static string LogFilePath
	{
		get { return LocalPath.LogPath + ObriTroConstants.LogType + ".txt"; }
	}

	/// <summary>
	/// Appends the kept messages to the log file and empties the buffer.
	/// </summary>
	public static void SaveLog()
	{
		lock (s_kept)
		{
			if (s_kept.Length == 0)
			{
				return;
			}
			Directory.CreateDirectory(LocalPath.LogPath);
			File.AppendAllText(LogFilePath, s_kept.ToString());
			s_kept.Length = 0;
		}
	}

	private static void Keep(string level, object message, bool keep)
	{
		if (!keep)
		{
			return;
		}
		lock (s_kept)
		{
			s_kept.Append(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")).Append(" [").Append(level).Append("] ").Append(message).Append('\n');
		}
	}
}
