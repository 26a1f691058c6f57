using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using GameServer;
using Ionic.Zlib;
using JsonFx.Json;
using ObriTro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityExtensions;
using Task = ObriTro.Task;

/// <summary>
/// Plays the caller's part for the framework calls the game never makes: starts the server stand-in, loads the
/// start scene as Player does, points the settings at the server, makes each call once and prints what came back.
/// </summary>
public static class Program
{
	const string Salt = "example-salt";
	enum Mood { [Description("very happy")] Happy, Sad }
	static Server server;

	sealed class Downloads : IMultiDownloader
	{
		public readonly List<string> Log = new List<string>();
		public void SingleDownloadSuccess(Downloader d, WWW www, string path) { Log.Add("ok " + d.GetFileName()); }
		public void SingleDownloadFailed(Downloader d, WWW www) { Log.Add("failed " + d.GetFileName()); }
		public void DownloadProgress(int done, int failed, int total) { Log.Add(done + "+" + failed + "/" + total); }
		public void AllDownloadComplete(int failed) { Log.Add("all done"); }
	}

	static void Say(string line) => Console.WriteLine(line);

	static void Wait(Func<bool> done) { if (!EngineHost.RunUntil(done, 30f)) throw new TimeoutException("no answer"); }

	static HttpResponse Reply(Func<BELRENEXAction, HttpTask> call)
	{
		object[] got = null;
		call(p => got = p);
		Wait(() => got != null);
		return (HttpResponse)got[0];
	}

	static IEnumerator Steps(List<string> log, string name, int frames)
	{
		log.Add(name + "@" + Time.frameCount % 100);
		for (int i = 0; i < frames; i++) yield return null;
	}

	static MultiDownloader Files(string folder, IMultiDownloader d, params string[] names) =>
		new MultiDownloader(names.Select(n => new Downloader(server.BaseUrl + "/files/" + n, folder, n)).ToList(), d);

	static void Run(Downloads dl, string step, Action start)
	{
		dl.Log.Clear();
		start();
		Wait(() => dl.Log.Contains("all done"));
		Say("MultiDownloader " + step + ": " + string.Join(", ", dl.Log));
	}

	// A bundle (a zip of asset files) is served, then downloaded into AssetService's cache folder.
	static void Bundle(string folder, string name, params string[] entries)
	{
		var ms = new MemoryStream();
		using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			foreach (string e in entries)
				using (Stream s = zip.CreateEntry(e).Open())
					s.Write(e.EndsWith(".wav") ? File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets/Resources/Sounds/DoorCreak.wav"))
						: Encoding.UTF8.GetBytes(e == "SoundList.txt" ? "name^category\nreel_bg^2\nIntro^2\n" : "text of " + e));
		server.PutFile(name, ms.ToArray());
		Task task = Files(LocalPath.TempPath + folder, null, name).StartDownloading();
		Wait(() => !task.Running);
	}

	public static int Main()
	{
		var debugLog = new StringWriter();
		Console.SetError(debugLog);
		server = new Server(Salt);
		Say("server stand-in at " + server.BaseUrl);
		EngineHost.Boot(Path.Combine(AppContext.BaseDirectory, "Assets"), Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N")));
		EngineHost.Out = TextWriter.Null;
		GameLayouts.Register();
		SceneManager.LoadScene(SceneService.START_SCENE);
		Wait(() => SceneStarter.Instance != null && SceneStarter.Instance.m_isLoadingDone);
		EngineHost.Run(1f);
		GameLoader loader = GameLoader.Instance;
		Say("start scene loaded, GameLoader configured by SceneStarter; status " + loader.CurrentLoadingStatus + " (no server address yet)");
		ObriTroDomain.GameServerBaseUrl = ObriTroDomain.UrlBELRENEXLiveServer = server.BaseUrl;
		HttpTask.security_salt = Salt;
		loader.retry();
		Wait(() => loader.CurrentLoadingStatus == GameLoadingStatus.Fetched_User_Data);
		GameStateManager state = loader.GameStateManager;
		Say($"GameLoader.retry: {loader.CurrentLoadingStatus}, player {state.GamePlayer.game_user_id}");

		ServerService api = Service.Get<ServerService>();
		Say("GetTime: " + Reply(cb => api.GetTime(1, cb)).ResponseData);
		HttpResponse session = Reply(cb => api.Session(2, cb));
		Say($"Session: {session.Status}, player {JsonReader.Deserialize<LoginResponse>(session.ResponseData).player_key}, dlc_base_url {session.config_data.dlc_base_url}");
		Say("RedeemCode: " + Reply(cb => api.RedeemCode("GIFT", 3, cb)).Status);
		string mine = state.m_GB_DEFAULT.player_key;
		state.m_GB_DEFAULT.player_key = JsonReader.Deserialize<LoginResponse>(Reply(cb => api.Login(6, 0, cb)).ResponseData).player_key;
		Say($"another device {state.m_GB_DEFAULT.player_key} maps social-1: {Reply(cb => api.MapSocial("Bea", "social-1", (TYPE_SOCIAL)1, 7, cb)).Status}");
		state.m_GB_DEFAULT.player_key = mine;
		PopupService popups = Service.Get<PopupService>();
		loader.MapSocial("Ann", "social-1", (TYPE_SOCIAL)1);
		bool shown = popups.IsPolling;
		Wait(() => debugLog.ToString().Contains("ShowPopup called"));
		Say($"GameLoader.MapSocial(social-1): polling {shown} then {popups.IsPolling}; " + debugLog.ToString().Split('\n').Last(l => l.Contains("ShowPopup")).Trim());
		loader.MigrateSocial();
		Wait(() => state.m_GB_DEFAULT.player_key != mine);
		Say($"GameLoader.MigrateSocial: GB_DEFAULT player_key {state.m_GB_DEFAULT.player_key}, player {state.GamePlayer.game_user_id}");
		state.GamePlayer.last_online_time = 1000;
		loader.MigrateDevice();
		Wait(() => state.GamePlayer.previous_online_time == 1000);
		Say("GameLoader.MigrateDevice: online times moved 1000 -> " + state.GamePlayer.last_online_time);

		server.MarkPaid("T-1", 100);
		Service.Get<IAPService>().LoadProductList(new List<AppstoreItem> { new AppstoreItem(1, 0, "gems_100", "gems", "$0.99", default(Consumable)) });
		AppstoreManager.Init("secret");
		AppstoreManager store = UnityEngine.Object.FindObjectOfType<AppstoreManager>();
		Say("store: CanMakePurchase " + AppstoreManager.CanMakePurchase());
		object[] done = null;
		IAPService.OnPurchaseDone += p => done = p;
		IAPService.OnPurchaseCancelled += p => Say("store cancels: OnPurchaseCancelled");
		foreach (string t in new[] { "T-1", "T-1", "T-2" })
		{
			done = null;
			store.OnMarketPurchaseDidSucceed("{\"productId\":\"gems_100\",\"productType\":0,\"PaymentTransaction\":{\"transactionIdentifier\":\"" + t + "\"}}");
			Wait(() => done != null);
			Say($"purchase {t}: " + ((bool)done[0] ? "done, topup " + ((Dictionary<string, object>)done[2])["topup_amount"] : "failed: " + (done[1] ?? "already sent")));
		}
		store.OnMarketPurchaseDidFail("declined");
		Say("store fails: " + done[1]);
		store.OnMarketPurchaseCancelled();
		Say($"history: unsent {AppstoreManager.hasUnsentItems()}, saved {new FileInfo(LocalPath.GameStatePath + "thistory").Length} bytes; premium currency {state.GamePlayer.premium_currency}");

		var dl = new Downloads();
		server.PutFile("a.txt", Encoding.UTF8.GetBytes("alpha"));
		server.PutFile("c.txt", Encoding.UTF8.GetBytes("gamma"));
		MultiDownloader multi = Files(LocalPath.DLCPath, dl, "a.txt", "b.txt", "c.txt");
		Run(dl, "one at a time", () => multi.StartDownloading());
		server.PutFile("b.txt", Encoding.UTF8.GetBytes("beta"));
		Run(dl, "resume", () => multi.resumeFailedRequest());
		foreach (string n in new[] { "x", "y", "z" }) server.PutFile(n + ".bin", ZlibStream.CompressString("packed " + n));
		multi = Files(LocalPath.DLCPath, dl, "x.bin", "y.bin", "w.bin", "z.bin");
		multi.SetParallelTask(2, null);
		Run(dl, "in batches of 2, unzipped", () => multi.StartDownloading(true));
		server.PutFile("w.bin", ZlibStream.CompressString("packed w"));
		Run(dl, "retry", () => multi.retryFailedRequest(true));
		AssetService assets = Service.Get<AssetService>();
		Bundle("Bundles/", "ui.assetbundle", "Banner.txt", "SoundList.txt");
		Bundle("Theme/", "Theme_0.assetbundle", "reel_bg.txt", "Intro.wav");
		Say("LoadFromResource(Sounds, DoorCreak): " + assets.LoadFromResource("Sounds", "DoorCreak").GetType().Name);
		Asset ui = assets.LoadFromBundle("Bundles", "ui");
		Asset list = assets.LoadFromBundle("Bundles/", "ui", false, new List<string> { "SoundList" });
		Wait(() => ui.Value != null && list.Values != null);
		Say($"LoadFromBundle(Bundles, ui): main asset \"{((TextAsset)ui.Value).text}\", named: {string.Join(", ", list.Values.Keys)}");
		assets.LoadSoundDLCListMapping((TextAsset)list.Values["SoundList"]);
		Task group = Task.Create(assets.LoadGameAssets());
		Wait(() => !group.Running);
		Say("AssetGroup Theme_0: " + string.Join(", ", assets.GameAssets.Select(kv => kv.Key + "=" + kv.Value.GetType().Name)));
		assets.UnLoadGameAssets();
		assets.UnLoadFromBundle("Bundles", "ui");
		Say($"unloaded: group {assets.GameAssets.Count} assets, bundle main asset {ui.Value?.name ?? "gone"}");
		SoundAssetService sounds = Service.Get<SoundAssetService>();
		int pools = sounds.generateBattleEffectSoundTasks().Count + sounds.generatePVEBGMLoadingTask().Count;
		Say($"SoundAssetService: UI sound DoorCreak {sounds.getUISound("DoorCreak").length} s, pool tasks {pools}, battle sound Intro {sounds.getBattleSound("Intro")?.name ?? "none"}");

		var fsm = new FSMManager(2);
		fsm.AddState(new FiniteState(0, fsm));
		fsm.AddState(new FiniteState(1, fsm));
		fsm.ChangeState(0);
		fsm.Update();
		fsm.ChangeState(1);
		int queued = fsm.GetCurrentStateId();
		fsm.Update();
		fsm.Update();
		Say($"FSMManager: ChangeState(1) queued in {queued}, after Update in {fsm.GetCurrentStateId()} (previous {fsm.GetPreviousStateId()}, frame {fsm.GetStateClick()} of it)");
		var inst = new InstFSMManager();
		inst.AddState(new InstFiniteState(3, inst));
		inst.AddState(new InstFiniteState(4, inst));
		inst.ChangeState(3);
		inst.ChangeState(4);
		Say($"InstFSMManager: switches at once, now {inst.GetCurrentStateId()} (previous {inst.GetPreviousStateId()})");

		MonoBehaviour host = Service.Get<TaskManager>();
		var log = new List<string>();
		var wrapper = new TaskWrapper(host);
		BELRENEXAction step = p => log.Add(p[0] + "@" + Time.time.ToString("0.00"));
		wrapper.addCoroutine(2, step, "one");
		wrapper.addCoroutine(0.5f, step, "two");
		wrapper.addCoroutine(2, step, "three");
		wrapper.Start();
		Wait(() => !wrapper.Running);
		Say("TaskWrapper (2 frames, 0.5 s, 2 frames): " + string.Join(", ", log));
		log.Clear();
		var tree = new TreeTask(host);
		tree.addNode(Steps(log, "trunk 1", 2), new Task(host, Steps(log, "branch 1", 4)));
		tree.addNode(Steps(log, "trunk 2", 1));
		tree.Start();
		Wait(() => !tree.Running);
		Say("TreeTask (starts at frame): " + string.Join(", ", log));
		var monitor = new TaskMonitor(host);
		monitor.startMonitorTask(Steps(log, "a", 3));
		monitor.addTask(Task.Create(Steps(log, "b", 6)));
		int start = Time.frameCount;
		_ = monitor.allTasksDone;
		Wait(() => !monitor.areRunning && monitor.count == 0);
		Say($"TaskMonitor: waited {Time.frameCount - start} frames for 2 tasks");
		RGB rgb = Utilities.GetRGB(0x336699);
		long now = ObriTroUtilities.CurrentTimeStamp();
		Say($"Utilities: GetRGB(0x336699) {rgb.R},{rgb.G},{rgb.B}; query {string.Join(" ", Utilities.GetDictionaryFromQueryString("name=Ann&level=3"))}; "
			+ Utilities.FormattedTimeSince(now - 150, false) + "; " + Utilities.FormattedTimeSince(now + 3 * 86400 + 60, true));
		Say($"EnumUtil: {EnumUtil.stringValueOf(Mood.Happy)}, {EnumUtil.stringValueOf(Mood.Sad)}, {EnumUtil.enumValueOf("very happy", typeof(Mood))}");
		List<List<string>> table = "id^name^score\n1^\"Ann\"^10\n2^\"Bea\"^7".Parse();
		Say($"GeneralExtensions: Parse {table.Count} rows, GetJsonFromTable {string.Join(" ", table.GetJsonFromTable(1))}, Format {1234567.Format()}, UnFormat {"1,234,567".UnFormat()}");

		var asker = new GameObject("Asker");
		SqlText text = Service.Get<SqlText>();
		Say($"SqlText: START_TEXT \"{text.LoadSqlText(LocalizationConstant.START_TEXT, asker)}\", NO_SUCH_TOKEN \"{text.LoadSqlText("NO_SUCH_TOKEN", asker)}\"");
		state.GamePlayer.name = "Ann";
		state.saveData(5);
		Player saved = new GamePlayerHandler().GetPlayer(5);
		Say($"player state: slot 5 reads back {saved.game_user_id} {saved.name}");

		Player player = state.GamePlayer;
		loader.MapSocial("Ann", "social-2", (TYPE_SOCIAL)1);
		Wait(() => SceneManager.GetActiveScene().name == SceneService.VN_SCENE);
		Say($"GameLoader.MapSocial(social-2): {player.social_id} bound, SceneStarter.StartGame opened {SceneManager.GetActiveScene().name}");
		server.Dispose();
		return 0;
	}
}
