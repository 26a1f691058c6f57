using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;
using ObriTro;
using UnityEngine;
using UnityExtensions;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

public class TaskHost : MonoBehaviour { }

[Collection("Engine")]
public class FrameworkTests
{
	/// <summary>
	/// Boots the stand-in engine on an empty assets folder and a fresh data folder, and forgets the
	/// services of an earlier boot (their host was destroyed with the old scene).
	/// </summary>
	public static string BootEngine()
	{
		string root = Path.Combine(Path.GetTempPath(), "framework-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Assets", "Resources"));
		string data = Path.Combine(root, "data");
		EngineHost.Boot(Path.Combine(root, "Assets"), data);
		Type service = typeof(Service);
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		service.GetField("s_instance", flags).SetValue(null, null);
		service.GetField("s_gameObject", flags).SetValue(null, null);
		service.GetField("s_appQuitting", flags).SetValue(null, false);
		((IDictionary)service.GetField("s_serviceMap", flags).GetValue(null)).Clear();
		return data;
	}

	private readonly TaskHost m_host;

	public FrameworkTests()
	{
		BootEngine();
		m_host = new GameObject("TaskHost").AddComponent<TaskHost>();
	}

	private static IEnumerator Steps(List<int> log, int count)
	{
		for (int i = 0; i < count; i++)
		{
			log.Add(i);
			yield return null;
		}
	}

	[Fact]
	public void Encryption_RoundTripsAndRefusesForeignText()
	{
		foreach (string plain in new[] { "", "hello", "{\"a\":1}", "ümlaut ✓ " + new string('x', 500) })
		{
			string secret = plain.Encrypt();
			Assert.NotEqual(plain, secret);
			Assert.Equal(plain, secret.Decrypt());
		}
		string sealedText = "slot data".Encrypt();
		byte[] tampered = Convert.FromBase64String(sealedText);
		tampered[20] ^= 1;
		Assert.Equal(string.Empty, Convert.ToBase64String(tampered).Decrypt());
		Assert.Equal(string.Empty, "plain text".Decrypt());
		Assert.Equal(string.Empty, Convert.ToBase64String(new byte[64]).Decrypt());
		Assert.Equal(new byte[] { 1, 2, 255 }, Convert.ToBase64String(new byte[] { 1, 2, 255 }).DecodeBase64String());
	}

	[Fact]
	public void DictionaryExtended_ConvertsNumbersAndDefaultsAbsentKeys()
	{
		var inner = new Dictionary<string, object>();
		var info = new DictionaryExtended(new Dictionary<string, object> {
			{ "int", 7 }, { "long", 5000000000L }, { "double", 2.5 }, { "bigint", 3L },
			{ "bool", true }, { "text", "abc" }, { "dict", inner }, { "null", null }, { "enum", 1 }
		});
		Assert.Equal(7L, info.Get<long>("int"));
		Assert.Equal(3, info.Get<int>("bigint"));
		Assert.Equal(5000000000L, info.Get<long>("long"));
		Assert.Equal(2.5f, info.Get<float>("double"));
		Assert.Equal(7.0, info.Get<double>("int"));
		Assert.Equal(7u, info.Get<uint>("int"));
		Assert.True(info.Get<bool>("bool"));
		Assert.Equal("abc", info.Get<string>("text"));
		Assert.Same(inner, info.Get<Dictionary<string, object>>("dict"));
		Assert.Equal(StatusCode.SUCCESS, info.Get<StatusCode>("enum"));
		Assert.Equal(0, info.Get<int>("missing"));
		Assert.False(info.Get<bool>("missing"));
		Assert.Null(info.Get<string>("missing"));
		Assert.Null(info.Get<Dictionary<string, object>>("missing"));
		Assert.Equal(0, info.Get<int>("null"));
		Assert.Null(info.Get<object>("null"));
	}

	[Fact]
	public void Task_CreateRunsAtOnceAndNewTaskWaitsForStart()
	{
		var created = new List<int>();
		Task running = Task.Create(m_host, Steps(created, 3));
		Assert.Equal(new[] { 0 }, created);
		Assert.True(running.Running);

		var waiting = new List<int>();
		Task idle = new Task(m_host, Steps(waiting, 3), false);
		Task idleByDefault = new Task(m_host, Steps(waiting, 3));
		EngineHost.Run(0.2f);
		Assert.Empty(waiting);
		Assert.False(idle.Running || idleByDefault.Running);
		idle.Start();
		Assert.Equal(new[] { 0 }, waiting);

		Assert.True(EngineHost.RunUntil(() => !running.Running && !idle.Running, 2f));
		Assert.Equal(new[] { 0, 1, 2 }, created);
		Assert.Equal(new[] { 0, 1, 2 }, waiting);
	}

	[Fact]
	public void Task_KillAndPauseStopTheCoroutine()
	{
		var log = new List<int>();
		Task task = Task.Create(m_host, Steps(log, 1000));
		EngineHost.Run(0.1f);
		task.Pause();
		int paused = log.Count;
		EngineHost.Run(0.3f);
		Assert.Equal(paused, log.Count);
		Assert.True(task.Running);
		task.UnPause();
		EngineHost.Run(0.1f);
		Assert.True(log.Count > paused);

		task.Kill();
		int killed = log.Count;
		EngineHost.Run(0.3f);
		Assert.False(task.Running);
		Assert.Equal(killed, log.Count);

		Task delayed = Task.Create(m_host, Steps(new List<int>(), 1000));
		delayed.Kill(0.5f);
		EngineHost.Run(0.3f);
		Assert.True(delayed.Running);
		EngineHost.Run(0.4f);
		Assert.False(delayed.Running);
	}

	[Fact]
	public void Task_UntilDoneResumesOnlyAfterTheTaskEnds()
	{
		var log = new List<int>();
		Task task = Task.Create(Steps(log, 10));
		var seen = new List<string>();
		m_host.StartCoroutine(Waiter(task, seen));
		EngineHost.Run(0.1f);
		Assert.Empty(seen);
		Assert.True(EngineHost.RunUntil(() => seen.Count > 0, 2f));
		Assert.Equal(new[] { "done" }, seen);
		Assert.Equal(10, log.Count);
	}

	private static IEnumerator Waiter(Task task, List<string> seen)
	{
		yield return task.UntilDone;
		seen.Add(task.Running ? "early" : "done");
	}

	[Fact]
	public void ParallelTasks_StartsAllTogetherAndEndsWithTheLast()
	{
		var shortLog = new List<int>();
		var longLog = new List<int>();
		Task shortTask = new Task(m_host, Steps(shortLog, 2), false);
		Task longTask = new Task(m_host, Steps(longLog, 8), false);
		var group = new ParallelTasks(m_host);
		group.addTask(shortTask);
		group.addTask(longTask);
		group.Start();
		Assert.Single(shortLog);
		Assert.Single(longLog);

		Assert.True(EngineHost.RunUntil(() => !shortTask.Running, 2f));
		Assert.True(longTask.Running);
		Assert.True(group.Running);

		Assert.True(EngineHost.RunUntil(() => !group.Running, 2f));
		Assert.False(longTask.Running);
		Assert.Equal(8, longLog.Count);
	}

	[Fact]
	public void GameState_SaveWritesTheWholePlayerAndNothingWhileSavingIsDisabled()
	{
		GameStateManager state = Service.Get<GameStateManager>();
		// Random hex barely compresses, so the file is several times the stream's 4 KB buffer.
		string name = string.Concat(Enumerable.Range(0, 800).Select(i => Guid.NewGuid().ToString("N")));
		state.GamePlayer = new GamePlayer { name = name };
		state.saveData(5);
		EngineHost.Run(0.5f);
		Assert.Equal(name, new GamePlayerHandler().GetPlayer(5).name);

		state.GamePlayer.isSaveDisable = true;
		state.GamePlayer.name = "Ann";
		state.saveData(5);
		EngineHost.Run(0.5f);
		Assert.Equal(name, new GamePlayerHandler().GetPlayer(5).name);
	}

	[Fact]
	public void Service_EscapeIsTheBackKeyAndMenuTheMenuKey()
	{
		var heard = new List<string>();
		Action back = () => heard.Add("back"), menu = () => heard.Add("menu");
		Service.Get<ADUtilServiceManager>();
		ADUtilServiceManager.onAndroidBackClicked += back;
		ADUtilServiceManager.onAndroidMenuClicked += menu;
		try
		{
			foreach (string key in new[] { "Escape", "Menu", "Backspace" })
			{
				EngineHost.Execute("key " + key);
				heard.Add(key);
			}
		}
		finally
		{
			ADUtilServiceManager.onAndroidBackClicked -= back;
			ADUtilServiceManager.onAndroidMenuClicked -= menu;
		}
		Assert.Equal(new[] { "back", "Escape", "menu", "Menu", "Backspace" }, heard);
	}

	[Fact]
	public void ServerChecksum_IsMd5HexOfBytesThenSalt()
	{
		byte[] body = Encoding.UTF8.GetBytes("{\"GB_ZIP_DATA\":\"abc\"}");
		byte[] salted = body.Concat(Encoding.UTF8.GetBytes("salt")).ToArray();
		string expected = Convert.ToHexString(MD5.HashData(salted)).ToLowerInvariant();
		Assert.Equal(expected, ObriTroUtilities.calculateServerChecksum(body, "salt"));
		Assert.NotEqual(expected, ObriTroUtilities.calculateServerChecksum(body, "other"));
	}

	[Fact]
	public void QueryString_EscapesKeysAndValues()
	{
		var query = new Dictionary<string, string> { { "user name", "a&b=c" }, { "k", "ü" }, { "empty", null } };
		Assert.Equal("user%20name=a%26b%3Dc&k=%C3%BC&empty=", ObriTroUtilities.EscapeQueryStringFromDictionary(query));
	}

	[Fact]
	public void PostData_CarriesFieldsDefaultsTokenConfigAndCustomData()
	{
		GameStateManager state = Service.Get<GameStateManager>();
		state.m_GB_DEFAULT.player_key = "pk1";
		state.GamePlayer = new Player { name = "Ann", level = 3 };

		var full = JsonReader.Deserialize<Dictionary<string, object>>(
			ObriTroUtilities.GetPostData(new Dictionary<string, object> { { "code", "X1" } }, true, true, true));
		Assert.Equal("X1", full["code"]);
		var def = (Dictionary<string, object>)full["GB_DEFAULT"];
		Assert.Equal("pk1", def["player_key"]);
		Assert.Equal("1", def["game_configs"]);
		Assert.True(def.ContainsKey("player_token"));
		var custom = (Dictionary<string, object>)full["custom_data"];
		Assert.Equal("Ann", custom["name"]);
		Assert.Equal(3, Convert.ToInt32(custom["level"]));

		var bare = JsonReader.Deserialize<Dictionary<string, object>>(ObriTroUtilities.GetPostData(null, false, false, false));
		var bareDef = (Dictionary<string, object>)bare["GB_DEFAULT"];
		Assert.False(bare.ContainsKey("custom_data"));
		Assert.False(bareDef.ContainsKey("game_configs"));
		Assert.False(bareDef.ContainsKey("player_token"));
		Assert.Equal("pk1", bareDef["player_key"]);
	}
}
