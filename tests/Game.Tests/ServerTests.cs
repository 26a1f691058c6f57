/*
 * Tests the client's server layer against a local Server. The areas covered are request queueing,
 * signing and compression, response checks, the GameLoader flow with social and device migration,
 * purchase verification with its stored transaction history, file downloads, asset bundles,
 * localized SQLite text and TreeTask ordering. ServerTestBase boots the engine and clears static
 * fields left over from earlier boots through reflection. It then starts the server with a shared
 * salt and points the client's URLs and salt at it, and Dispose undoes this. Responses arrive only
 * while frames run, so most tests start work and then step frames with EngineHost.RunUntil until a
 * callback has fired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GameServer;
using Ionic.Zlib;
using JsonFx.Json;
using ObriTro;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the engine on fresh folders, forgets the client's static state from earlier boots, and starts
/// the game-server stand-in on 127.0.0.1 with the client's settings pointed at it.
/// </summary>
public abstract class ServerTestBase : IDisposable
{
	/// <summary>
	/// Both sides sign with this salt, and a different client salt makes responses fail the
	/// checksum.
	/// </summary>
	protected const string Salt = "stand-in-salt";
	protected readonly Server m_server;
	protected readonly string m_data;

	protected ServerTestBase()
	{
		m_data = FrameworkTests.BootEngine();
		// Static fields outlive a test within one process, so the fields named here would
		// otherwise carry over from an earlier boot.
		Reset(typeof(GameLoader), "s_instance");
		Reset(typeof(LocalPath), "_dataPath", "_gameStatePath", "_tempPath", "_analyticsPath", "_logPath", "_bannerPath", "_dlcPath");
		Reset(typeof(AppstoreManager), "s_instance", "s_gameObject", "transactionLoaded", "s_savedItem", "s_transactionHistory");
		SceneStarter.ServicesLoaded = false;
		PlayerStatus.SessionInvalid = false;
		m_server = new Server(Salt);
		PointClient();
	}

	/// <summary>The settings a caller sets after GameLoader.Configure.</summary>
	protected void PointClient()
	{
		// Both server URLs and the signing salt point at the local server. Tests call this again
		// after something has changed them.
		ObriTroDomain.GameServerBaseUrl = m_server.BaseUrl;
		ObriTroDomain.UrlBELRENEXLiveServer = m_server.BaseUrl;
		HttpTask.security_salt = Salt;
	}

	protected static void Reset(Type type, params string[] fields)
	{
		foreach (string name in fields)
		{
			// Only static fields are looked up. A name that does not exist gives null, and the
			// next line then throws, failing the test.
			FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
			// Value types get their default value through Activator, and reference types get null.
			field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
	}

	/// <summary>Runs frames until the task's callback has fired, and hands back its (response, tag, task).</summary>
	protected static object[] Answer(Func<BELRENEXAction, HttpTask> call)
	{
		object[] got = null;
		// The callback stores the (response, tag, task) array. The HttpTask the call returns is
		// not used.
		call(p => got = p);
		// The test fails if no answer comes within the time limit.
		Assert.True(EngineHost.RunUntil(() => got != null, 5f));
		return got;
	}

	public virtual void Dispose()
	{
		m_server.Dispose();
		// Clears the URLs and salt that PointClient set.
		ObriTroDomain.GameServerBaseUrl = ObriTroDomain.UrlBELRENEXLiveServer = string.Empty;
		HttpTask.security_salt = null;
	}
}

[Collection("Engine")]
public class ServerTests : ServerTestBase
{
	[Fact]
	public void ServerRequests_GoOutOneAtATimeWrappedAndSignedAndComeBackChecked()
	{
		ServerService server = Service.Get<ServerService>();
		Service.Get<GameStateManager>().GamePlayer = new GamePlayer { name = "Ann" };
		int started = 0;
		BELRENEXAction onStart = p => started++;
		// Counts requests as they start, so each callback can show whether the next request had
		// already begun.
		HttpTask.OnHttpRequestStarted += onStart;
		var calls = new List<string>();
		object[] login = null, time = null;
		// Login and GetTime are queued together. The logged counts show that time started only
		// after login had answered.
		HttpTask loginTask = server.Login(7, 1000, p => { login = p; calls.Add("login after " + started); });
		server.GetTime(8, p => { time = p; calls.Add("time after " + started); });
		Assert.True(EngineHost.RunUntil(() => time != null, 5f));
		HttpTask.OnHttpRequestStarted -= onStart;
		Assert.Equal(new[] { "login after 1", "time after 2" }, calls);

		// The callback arguments are the response, the tag passed as the call's first argument,
		// and the task itself.
		HttpResponse response = (HttpResponse)login[0];
		Assert.Equal(7, login[1]);
		Assert.Same(loginTask, login[2]);
		Assert.True(response.IsSuccess());
		// The body is JSON whose GB_ZIP_DATA holds Base64 of zlib-compressed JSON, which is
		// decoded a few lines below.
		Assert.StartsWith("{\"GB_ZIP_DATA\":", response.post_data);
		// The checksum of the sent body under the salt is appended to the URL as GB_CHECKSUM.
		string sum = ObriTroUtilities.calculateServerChecksum(Encoding.UTF8.GetBytes(response.post_data), Salt);
		Assert.Equal(m_server.BaseUrl + ObriTroDomain.LoginUrl + "&GB_CHECKSUM=" + sum, response.url);
		var sent = JsonReader.Deserialize<Dictionary<string, object>>(response.post_data);
		Assert.Contains("\"time\":1000", ZlibStream.UncompressString(Convert.FromBase64String((string)sent["GB_ZIP_DATA"])));
		LoginResponse player = JsonReader.Deserialize<LoginResponse>(response.GetDecodedResponse());
		Assert.Equal(1000, player.last_login);
		Assert.Equal("Ann", player.name);
		// The session token comes back as a GBSESSION cookie kept on the task.
		Assert.Contains("GBSESSION=" + player.session_token, loginTask.Cookie);
		long now = Convert.ToInt64(JsonReader.Deserialize<Dictionary<string, object>>(((HttpResponse)time[0]).ResponseData)["time"]);
		// The server's time must lie within a minute of the client's clock.
		Assert.InRange(now, ObriTroUtilities.CurrentTimeStamp() - 60, ObriTroUtilities.CurrentTimeStamp() + 60);

		// Session looks the player up by the player key that login returned.
		Service.Get<GameStateManager>().m_GB_DEFAULT.player_key = player.player_key;
		var session = (HttpResponse)Answer(cb => server.Session(9, cb))[0];
		Assert.Equal(player.player_key, JsonReader.Deserialize<LoginResponse>(session.GetDecodedResponse()).player_key);
		Assert.Equal(m_server.BaseUrl + "/files/", session.config_data.dlc_base_url);
		Assert.True(((HttpResponse)Answer(cb => server.RedeemCode("CODE", 3, cb))[0]).IsSuccess());
		// GetFreeDiamonds's first argument, 4, comes back as the tag.
		Assert.Equal(4, Answer(cb => server.GetFreeDiamonds(4, 10, cb))[1]);
	}

	[Fact]
	public void ServerRequests_BadChecksumHttpErrorAndStallEndAsTheirCodeSays()
	{
		HttpService http = Service.Get<HttpService>();
		// With a salt that differs from the server's, the response checksum fails: the status is
		// UNKNOWN even though HTTP answered 200 OK.
		HttpTask.security_salt = "another-salt";
		var forged = (HttpResponse)Answer(cb => http.GET(m_server.BaseUrl + ObriTroDomain.GetTimeUrl, 1, ServerType.ObriTro, cb))[0];
		Assert.Equal(StatusCode.UNKNOWN, forged.Status);
		Assert.Equal("HTTP/1.1 200 OK", forged.Message);

		PointClient();
		// Maintenance mode maps to its own status and message.
		m_server.InMaintenance = true;
		var down = (HttpResponse)Answer(cb => Service.Get<ServerService>().Session(2, cb))[0];
		Assert.Equal(StatusCode.MAINTANCE_MODE, down.Status);
		Assert.Equal("Down for maintenance", down.Message);

		// A listener on a system-chosen port that never answers forces the client's time-out.
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			object[] got = null;
			float start = Time.time;
			http.POST("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/session?v=1", "{}", 3, ServerType.ObriTro, p => got = p);
			Assert.True(EngineHost.RunUntil(() => got != null, 20f));
			// The client gives up after 15 seconds of engine time, and the half-second margin
			// allows for frame steps.
			Assert.InRange(Time.time - start, 15f, 15.5f);
			Assert.Equal("{\"status\":\"Time out\"}", ((HttpResponse)got[0]).Message);
		}
		finally
		{
			silent.Stop();
		}
	}
}

/// <summary>The game's side of GameLoader, noting every call it gets.</summary>
public sealed class RecordingLoader : IGameLoader
{
	/// <summary>
	/// Each callback adds one line, so tests can compare the exact sequence of loader events.
	/// </summary>
	public readonly List<string> Log = new List<string>();
	public string GetClientAppKey() { return "test-app"; }
	public string GetLogType() { return "server-tests"; }
	public Type GetGameMetaManager() { return typeof(MetaManager); }
	public IGameState GetGamePlayerHandler() { return new GamePlayerHandler(); }
	public void GameInitializingProgress(GameLoadingStatus status, int completedCount, int totalCount) { Log.Add(status + " " + completedCount + "/" + totalCount); }
	public void CurrentProgress(GameLoadingStatus status) { Log.Add("now " + status); }
	/// <summary>
	/// A failure logs the last status reached and the response's status number.
	/// </summary>
	public void LoadingFailed(GameLoadingStatus lastStatus, ResponseStatus status) { Log.Add("failed " + lastStatus + " " + status.status_no); }
	public void ShowPopup(StatusCode code) { Log.Add("popup " + code); }
	public void StartGame() { Log.Add("start"); }
}

[Collection("Engine")]
public class ServerGameLoaderTests : ServerTestBase
{
	/// <summary>A device whose first load failed without a server, then retried once the settings point at it.</summary>
	private RecordingLoader LoadDevice()
	{
		var loader = new RecordingLoader();
		GameLoader.Instance.Configure(loader);
		// Configure replaces the client's settings, so until PointClient runs again the first
		// step, GetTime, has no server and fails.
		GameLoader.Instance.LoadGame(99);
		Assert.True(EngineHost.RunUntil(() => loader.Log.Count > 0, 5f));
		Assert.Equal(new[] { "failed GetTime UNKNOWN" }, loader.Log);
		loader.Log.Clear();
		PointClient();
		// retry resumes loading against the local server, and the loop waits until user data is
		// fetched.
		GameLoader.Instance.retry();
		Assert.True(EngineHost.RunUntil(() => GameLoader.Instance.CurrentLoadingStatus == GameLoadingStatus.Fetched_User_Data, 5f));
		return loader;
	}

	[Fact]
	public void GameLoader_RetriesLoadingThenMapsAndMigratesSocialAndDevice()
	{
		RecordingLoader first = LoadDevice();
		// Each step is reported as done/total, and from Connect on it is followed by the current
		// status.
		Assert.Equal(new[] { "Login 1/3", "Connect 2/3", "now Connect", "Fetched_User_Data 3/3", "now Fetched_User_Data" }, first.Log);
		GameStateManager state = Service.Get<GameStateManager>();
		string firstKey = state.GamePlayer.game_user_id;
		Assert.Equal(firstKey, state.m_GB_DEFAULT.player_key);

		PopupService popups = Service.Get<PopupService>();
		// MapSocial keeps PopupService polling while the request is out. The loader's start call
		// marks the end of the request.
		GameLoader.Instance.MapSocial("Ann", "social-1", (TYPE_SOCIAL)1);
		Assert.True(popups.IsPolling);
		Assert.True(EngineHost.RunUntil(() => first.Log.Contains("start"), 5f));
		Assert.False(popups.IsPolling);
		Assert.Equal("social-1", state.GamePlayer.social_id);

		// A second device: a fresh install logs in as a new player, then finds the social account taken.
		state.m_GB_DEFAULT = new GB_DEFAULT();
		// A cleared GB_DEFAULT and GameLoader make the next load act like a new install with no
		// player key.
		Reset(typeof(GameLoader), "s_instance");
		RecordingLoader second = LoadDevice();
		Assert.NotEqual(firstKey, state.GamePlayer.game_user_id);
		second.Log.Clear();
		GameLoader.Instance.MapSocial("Ann", "social-1", (TYPE_SOCIAL)1);
		Assert.True(EngineHost.RunUntil(() => second.Log.Count > 0, 5f));
		// The social id is already bound to the first player, so the loader is asked to show that
		// popup instead of starting.
		Assert.Equal(new[] { "popup SOCIAL_ALREADY_BOUND" }, second.Log);
		Assert.False(popups.IsPolling);
		second.Log.Clear();

		var log = new StringWriter();
		TextWriter stderr = Console.Error;
		// Standard error is captured to check what MigrateSocial logs, and it is restored even if
		// the wait fails.
		Console.SetError(log);
		try
		{
			GameLoader.Instance.MigrateSocial();
			// Migration switches the device to the player that the social id belongs to.
			Assert.True(EngineHost.RunUntil(() => state.m_GB_DEFAULT.player_key == firstKey, 5f));
		}
		finally
		{
			Console.SetError(stderr);
		}
		// The reply's tokens are not written to the log.
		Assert.Contains("MigrateSocial successful", log.ToString());
		Assert.DoesNotContain("session_token", log.ToString());
		Assert.DoesNotContain("player_token", log.ToString());
		Assert.Equal(firstKey, state.GamePlayer.game_user_id);
		// server_identifier is taken from the local server's reply.
		Assert.Equal("stand-in-1", state.m_GB_DEFAULT.server_identifier);

		// MigrateDevice moves last_online_time into previous_online_time and sets a new time,
		// which is checked to fall within the last minute.
		state.GamePlayer.last_online_time = 5;
		GameLoader.Instance.MigrateDevice();
		Assert.True(EngineHost.RunUntil(() => state.GamePlayer.previous_online_time == 5, 5f));
		Assert.InRange(state.GamePlayer.last_online_time, ObriTroUtilities.CurrentTimeStamp() - 60, ObriTroUtilities.CurrentTimeStamp());
		// Neither migration reports anything to the loader.
		Assert.Empty(second.Log);
	}
}

[Collection("Engine")]
public class ServerPurchaseTests : ServerTestBase
{
	private readonly AppstoreManager m_store;
	/// <summary>
	/// Item ID 5 with product id gems_100, the product that Receipt names.
	/// </summary>
	private readonly AppstoreItem m_gems = new AppstoreItem(5, 0, "gems_100", "gems", "$0.99", default(Consumable));
	private readonly List<object[]> m_done = new List<object[]>();

	public ServerPurchaseTests()
	{
		Service.Get<GameStateManager>().GamePlayer = new GamePlayer();
		// Top-ups are sent for a player, so a logged-in player key is set first.
		var login = (HttpResponse)Answer(cb => Service.Get<ServerService>().Login(0, 1, cb))[0];
		Service.Get<GameStateManager>().m_GB_DEFAULT.player_key = JsonReader.Deserialize<LoginResponse>(login.GetDecodedResponse()).player_key;
		// The saved history is loaded before Init. Init leaves an AppstoreManager in the scene,
		// which the next line finds.
		AppstoreManager.loadTransactionHistory();
		AppstoreManager.Init("secret");
		m_store = UnityEngine.Object.FindObjectOfType<AppstoreManager>();
		Service.Get<IAPService>().LoadProductList(new List<AppstoreItem> { m_gems });
		IAPService.OnPurchaseDone += OnDone;
	}

	/// <summary>
	/// Records each finished purchase as a success flag, then the item or a message, then the
	/// server data or null.
	/// </summary>
	private void OnDone(params object[] args) { m_done.Add(args); }

	public override void Dispose()
	{
		IAPService.OnPurchaseDone -= OnDone;
		base.Dispose();
	}

	/// <summary>What the store hands over for a finished payment.</summary>
	private static string Receipt(string transaction, string receipt = "receipt")
	{
		// Only the transaction id and the receipt vary. Product, price and currency are fixed.
		return "{\"productId\":\"gems_100\",\"productType\":0,\"price\":0.99,\"currency\":\"USD\",\"PaymentTransaction\":"
			+ "{\"transactionIdentifier\":\"" + transaction + "\",\"transactionReceipt\":\"" + receipt + "\"}}";
	}

	[Fact]
	public void Purchases_PaidReceiptsAreToppedUpAndKeptInTheHistory_OthersFail()
	{
		Assert.False(AppstoreManager.CanMakePurchase());
		// The server accepts only transactions marked as paid, and T1 pays 100.
		m_server.MarkPaid("T1", 100);
		m_store.OnMarketPurchaseDidSucceed(Receipt("T1"));
		// The receipt is held as unsent until the server answers.
		Assert.True(AppstoreManager.hasUnsentItems());
		Assert.True(EngineHost.RunUntil(() => m_done.Count == 1, 5f));
		Assert.Equal(true, m_done[0][0]);
		Assert.Same(m_gems, m_done[0][1]);
		Assert.Equal(100, ((Dictionary<string, object>)m_done[0][2])["topup_amount"]);
		Assert.Equal(100, Service.Get<GameStateManager>().GamePlayer.premium_currency);
		Assert.False(AppstoreManager.hasUnsentItems());

		// The history file is gzip-compressed encrypted text, and decoding it must show T1.
		byte[] saved = File.ReadAllBytes(LocalPath.GameStatePath + "thistory");
		Assert.Contains("\"T1\"", UnityExtensions.EncryptionExtensions.Decrypt(GZipStream.UncompressString(saved)));
		Reset(typeof(AppstoreManager), "transactionLoaded", "s_transactionHistory");
		// Reloading from disk shows the history was kept. The repeated T1 is turned down at once,
		// with no server trip.
		AppstoreManager.loadTransactionHistory();
		m_store.OnMarketPurchaseDidSucceed(Receipt("T1"));
		Assert.Equal(new object[] { false, null, null }, m_done[1]);

		// T2 was never marked as paid, so the server rejects it and no currency is added.
		m_store.OnMarketPurchaseDidSucceed(Receipt("T2"));
		Assert.True(EngineHost.RunUntil(() => m_done.Count == 3, 5f));
		Assert.Equal(new object[] { false, "Verification failed!", null }, m_done[2]);
		Assert.Equal(100, Service.Get<GameStateManager>().GamePlayer.premium_currency);

		// Store failures and cancels reach listeners synchronously.
		m_store.OnMarketPurchaseDidFail("declined");
		Assert.Equal(new object[] { false, "declined", null }, m_done[3]);
		int cancelled = 0;
		BELRENEXAction onCancel = p => cancelled++;
		IAPService.OnPurchaseCancelled += onCancel;
		m_store.OnMarketPurchaseCancelled();
		IAPService.OnPurchaseCancelled -= onCancel;
		Assert.Equal(1, cancelled);
	}

	[Fact]
	public void Purchases_AHistoryLargerThanTheFileBufferIsSavedWhole()
	{
		// An 8000-character receipt makes the saved history larger than one file buffer. The
		// repeat below is refused at once only if the reload read the whole file.
		m_store.OnMarketPurchaseDidSucceed(Receipt("T5", new string('r', 8000)));
		Assert.True(EngineHost.RunUntil(() => m_done.Count == 1, 5f));
		Reset(typeof(AppstoreManager), "transactionLoaded", "s_transactionHistory");
		AppstoreManager.loadTransactionHistory();
		m_store.OnMarketPurchaseDidSucceed(Receipt("T5"));
		Assert.Equal(new object[] { false, null, null }, m_done[1]);
	}

	[Fact]
	public void Purchases_StorePricesFillTheGemCatalogueThatPurchasesAreSentWith()
	{
		AppstoreItem sent = null;
		Action<AppstoreItem, Dictionary<string, object>> onSucceed = (item, data) => sent = item;
		AppstoreManager.marketPurchaseDidSucceed += onSucceed;
		// The store's product list sets the localized price and currency on the catalogue item
		// with the same product id.
		m_store.OnMarketReadyToUse("[{\"productIdentifier\":\"gems_100\",\"localizedTitle\":\"Gems\",\"localizedDescription\":\"100 gems\","
			+ "\"localizedPrice\":\"1,19 €\",\"localeCode\":\"fr_FR\",\"currencyCode\":\"EUR\",\"price\":\"1.19\"}]");
		Assert.True(Service.Get<IAPService>().LocalizedPriceLoaded);
		AppstoreItem listed = Service.Get<IAPService>().getItemWithProductID("gems_100", 0);
		// The catalogue keeps the item's own ID 5, and only its price data changes.
		Assert.Equal(5, listed.ID);
		Assert.Equal("EUR", listed.currency);

		m_server.MarkPaid("T3", 100);
		m_store.OnMarketPurchaseDidSucceed(Receipt("T3"));
		Assert.True(EngineHost.RunUntil(() => m_done.Count == 1, 5f));
		AppstoreManager.marketPurchaseDidSucceed -= onSucceed;
		// The item passed on with the purchase carries the store's currency and price of 1.19.
		Assert.Equal("EUR", sent.currency);
		Assert.Equal(1.19f, sent.price);
	}
}

[Collection("Engine")]
public class ServerDownloadTests : ServerTestBase, IMultiDownloader
{
	private readonly List<string> m_log = new List<string>();

	/// <summary>
	/// Each callback logs one line, so the order of events can be compared.
	/// </summary>
	void IMultiDownloader.SingleDownloadSuccess(Downloader downloader, WWW www, string path) { m_log.Add("ok " + downloader.GetFileName()); }
	void IMultiDownloader.SingleDownloadFailed(Downloader downloader, WWW www) { m_log.Add("failed " + downloader.GetFileName()); }
	void IMultiDownloader.DownloadProgress(int completeCount, int failedCount, int totalCount) { m_log.Add(completeCount + "+" + failedCount + "/" + totalCount); }
	void IMultiDownloader.AllDownloadComplete(int failedCount) { m_log.Add("all done, failed " + failedCount); }

	private MultiDownloader Downloads(string folder, params string[] names)
	{
		var list = new List<Downloader>();
		foreach (string name in names)
			list.Add(new Downloader(m_server.BaseUrl + "/files/" + name, Path.Combine(m_data, folder), name));
		return new MultiDownloader(list, this);
	}

	private void RunToEnd()
	{
		Assert.True(EngineHost.RunUntil(() => m_log.Exists(l => l.StartsWith("all done")), 5f));
	}

	[Fact]
	public void Downloads_OneAtATimeAndInBatches_ThenFetchTheFailedOnesAgain()
	{
		m_server.PutFile("a.txt", Encoding.UTF8.GetBytes("alpha"));
		m_server.PutFile("c.txt", Encoding.UTF8.GetBytes("gamma"));
		// This is a serial run over a, b and c, where b.txt is not on the server yet.
		MultiDownloader one = Downloads("seq", "a.txt", "b.txt", "c.txt");
		one.StartDownloading();
		RunToEnd();
		// Progress is complete+failed/total after each file, in list order, because each download
		// finishes before the next one starts.
		Assert.Equal(new[] { "ok a.txt", "1+0/3", "failed b.txt", "1+1/3", "ok c.txt", "2+1/3", "all done, failed 1" }, m_log);
		Assert.Equal("gamma", File.ReadAllText(Path.Combine(m_data, "seq", "c.txt")));

		m_log.Clear();
		m_server.PutFile("b.txt", Encoding.UTF8.GetBytes("beta"));
		// Only b.txt is fetched again, yet progress counts against all three files: 3+0/3.
		one.resumeFailedRequest();
		RunToEnd();
		Assert.Equal(new[] { "ok b.txt", "3+0/3", "all done, failed 0" }, m_log);
		Assert.Equal("beta", File.ReadAllText(Path.Combine(m_data, "seq", "b.txt")));

		m_log.Clear();
		foreach (string name in new[] { "x", "y", "z" })
			m_server.PutFile(name + ".bin", ZlibStream.CompressString("packed " + name));
		MultiDownloader batch = Downloads("par", "x.bin", "y.bin", "w.bin", "z.bin");
		// Two downloads run at a time. The files are stored zlib-packed on the server and read
		// back unpacked below.
		batch.SetParallelTask(2, null);
		batch.StartDownloading(true);
		RunToEnd();
		// Parallel completions can come in any order, so the log is sorted before comparing.
		m_log.Sort(StringComparer.Ordinal);
		Assert.Equal(new[] { "1+0/4", "2+0/4", "3+1/4", "all done, failed 1", "failed w.bin", "ok x.bin", "ok y.bin", "ok z.bin" }, m_log);
		Assert.Equal("packed z", File.ReadAllText(Path.Combine(m_data, "par", "z.bin")));

		m_log.Clear();
		m_server.PutFile("w.bin", ZlibStream.CompressString("packed w"));
		// This retry counts only the retried file, 1+0/1, unlike resumeFailedRequest above.
		batch.retryFailedRequest(true);
		RunToEnd();
		Assert.Equal(new[] { "ok w.bin", "1+0/1", "all done, failed 0" }, m_log);
		Assert.Equal("packed w", File.ReadAllText(Path.Combine(m_data, "par", "w.bin")));
	}
}

[Collection("Engine")]
public class ServerAssetTests : ServerTestBase
{
	/// <summary>
	/// Builds a zip whose .wav entries are silent 800-sample clips (0.1 s at 8 kHz) and whose other
	/// entries are one line naming the entry.
	/// </summary>
	private static byte[] Bundle(params string[] entries)
	{
		var ms = new MemoryStream();
		using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
			foreach (string name in entries)
				using (Stream s = zip.CreateEntry(name).Open())
				{
					byte[] data = name.EndsWith(".wav") ? GameServicesTests.SilentWav(800) : Encoding.UTF8.GetBytes("text of " + name);
					s.Write(data, 0, data.Length);
				}
		return ms.ToArray();
	}

	/// <summary>Fetches a bundle from the stand-in into the cache folder that AssetService reads.</summary>
	private void Fetch(string folder, string file, byte[] bundle)
	{
		m_server.PutFile(file, bundle);
		var downloader = new MultiDownloader(new List<Downloader> { new Downloader(m_server.BaseUrl + "/files/" + file, LocalPath.TempPath + folder, file) });
		Task task = downloader.StartDownloading();
		Assert.True(EngineHost.RunUntil(() => !task.Running, 5f));
	}

	[Fact]
	public void Assets_LoadFromResourcesAndBundlesAndUnload_SoundsFromResources()
	{
		string resources = Path.Combine(Path.GetDirectoryName(m_data), "Assets", "Resources");
		Directory.CreateDirectory(Path.Combine(resources, "Sounds"));
		File.WriteAllBytes(Path.Combine(resources, "Sounds", "Click.wav"), GameServicesTests.SilentWav(800));
		Directory.CreateDirectory(Path.Combine(resources, "DLC"));
		// Lines map sound names to categories. The header line and the category 0 line are absent
		// from the map, as asserted below.
		File.WriteAllText(Path.Combine(resources, "DLC", "SoundList.txt"), "name^category\nIntro^2\nWin_Big^2\nreel_bg^3\ntutorial^0\n");
		Fetch("Bundles/", "ui.assetbundle", Bundle("Banner.txt", "Click.wav"));
		Fetch("Theme/", "Theme_0.assetbundle", Bundle("Intro.wav", "reel_bg.txt", "unused.txt"));

		AssetService assets = Service.Get<AssetService>();
		Assert.IsType<AudioClip>(assets.LoadFromResource("Sounds", "Click"));
		Asset ui = assets.LoadFromBundle("Bundles", "ui");
		// A bundle asked for twice gives the same Asset object while it is loaded.
		Assert.Same(ui, assets.LoadFromBundle("Bundles", "ui"));
		// Asking for named entries returns only those found, so Missing is absent from Values.
		Asset some = assets.LoadFromBundle("Bundles/", "ui", false, new List<string> { "Click", "Missing" });
		Assert.True(EngineHost.RunUntil(() => ui.Value != null && some.Values != null, 5f));
		Assert.Equal("text of Banner.txt", ((TextAsset)ui.Value).text);
		Assert.Equal(new[] { "Click" }, some.Values.Keys);
		Assert.IsType<AudioClip>(some.Values["Click"]);
		string shipped = Path.Combine(Application.streamingAssetsPath, "Shipped");
		Directory.CreateDirectory(shipped);
		File.WriteAllBytes(Path.Combine(shipped, "intro.assetbundle"), Bundle("Logo.txt"));
		// With the flag set, the bundle is read from StreamingAssets instead of the download
		// cache.
		Asset intro = assets.LoadFromBundle("Shipped", "intro", true);
		Assert.True(EngineHost.RunUntil(() => intro.Value != null, 5f));
		Assert.Equal("text of Logo.txt", ((TextAsset)intro.Value).text);
		assets.UnLoadFromBundle("Bundles", "ui");
		Assert.Null(ui.Value);
		// After unloading, the old Asset's Value is null and a new Asset is made.
		Assert.NotSame(ui, assets.LoadFromBundle("Bundles", "ui"));
		// A scene load empties the values of loaded bundles.
		SceneService.OnPostSceneLoaded("StartScene");
		Assert.Empty(some.Values);

		assets.LoadSoundDLCListMapping(Resources.Load<TextAsset>("DLC/SoundList"));
		var map = (Dictionary<int, List<string>>)typeof(AssetService).GetField("m_gameSpecificKeyMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(assets);
		Assert.Equal(new[] { "Intro", "Win_Big" }, map[2]);
		Assert.Equal(new[] { "reel_bg" }, map[3]);
		Assert.Equal(2, map.Count);
		Task group = Task.Create(assets.LoadGameAssets());
		Assert.True(EngineHost.RunUntil(() => !group.Running, 5f));
		// Only mapped sounds present in Theme_0 are loaded. Win_Big is missing from the bundle and
		// unused.txt is not in the list.
		Assert.Equal(new[] { "reel_bg", "Intro" }, assets.GameAssets.Keys);
		assets.UnLoadGameAssets();
		Assert.Empty(assets.GameAssets);

		SoundAssetService sounds = Service.Get<SoundAssetService>();
		// The UI sound comes from Resources/Sounds: 800 samples at 8000 Hz is 0.1 s.
		Assert.Equal(0.1f, sounds.getUISound("Click").length, 3);
		Assert.Null(sounds.getUISound("Nothing"));
		// No battle or PVE sound lists were loaded, so these task lists are empty.
		Assert.Empty(sounds.generateBattleEffectSoundTasks());
		Assert.Empty(sounds.generatePVEBGMLoadingTask());
		Assert.Null(sounds.getBattleSound("Intro"));
	}
}

[Collection("Engine")]
public class ServerTextTests : ServerTestBase
{
	/// <summary>
	/// Each statement opens its own unpooled connection, so no handle to the file stays open after
	/// the call. Values bind as $0, $1 and so on.
	/// </summary>
	private static void Sql(string file, string sql, params object[] values)
	{
		using (var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + file + ";Pooling=False"))
		{
			connection.Open();
			var command = connection.CreateCommand();
			command.CommandText = sql;
			for (int i = 0; i < values.Length; i++)
				command.Parameters.AddWithValue("$" + i, values[i]);
			command.ExecuteNonQuery();
		}
	}

	[Fact]
	public void TextLookup_ReturnsTheSelectedLanguageAndCachesWhileAnAskerLives()
	{
		string streaming = Path.Combine(Path.GetDirectoryName(m_data), "Assets", "StreamingAssets");
		Directory.CreateDirectory(streaming);
		string shipped = Path.Combine(streaming, GameConstants.SQLITE_DB_FILE_NAME);
		// The database under StreamingAssets holds one token with EN and JP columns.
		Sql(shipped, "create table localized_texts (TOKEN text, EN text, JP text)");
		Sql(shipped, "insert into localized_texts values ($0, $1, $2)", "GREETING", "Welcome back", "Okaeri");
		SqlText text = Service.Get<SqlText>();
		text.LoadLanguageSetting();
		Assert.True(text.IsInit());
		// The lookups read a copy in the data folder, which is why the update below targets
		// m_data.
		text.ConfigureDb(GameConstants.SQLITE_DB_FILE_NAME);

		var first = new GameObject("First");
		var second = new GameObject("Second");
		Assert.Equal("Welcome back", text.LoadSqlText("GREETING", first));
		// An unknown token comes back unchanged.
		Assert.Equal("it's missing", text.LoadSqlText("it's missing", first));
		Sql(Path.Combine(m_data, GameConstants.SQLITE_DB_FILE_NAME), "update localized_texts set EN = $0", "Hello again");
		// The cached value is returned while first is alive, even to another asker.
		Assert.Equal("Welcome back", text.LoadSqlText("GREETING", second));
		UnityEngine.Object.Destroy(first);
		EngineHost.Run(0.1f);
		// While second is alive the cache stays, even for a null asker.
		Assert.Equal("Welcome back", text.LoadSqlText("GREETING", null));
		UnityEngine.Object.Destroy(second);
		EngineHost.Run(0.1f);
		// With every asker destroyed the cache is dropped, and the changed row is read.
		Assert.Equal("Hello again", text.LoadSqlText("GREETING", new GameObject("Third")));
	}
}

[Collection("Engine")]
public class ServerHelperTests
{
	/// <summary>
	/// Logs its start, yields for the given number of frames, then logs its end, so interleaving
	/// across tasks shows in the log.
	/// </summary>
	private static IEnumerator Steps(List<string> log, string name, int frames)
	{
		log.Add("start " + name);
		for (int i = 0; i < frames; i++)
			yield return null;
		log.Add("end " + name);
	}

	[Fact]
	public void TreeTask_WaitingForAllStartsEachTrunkOnlyAfterTheTrunkAndBranchBeforeIt()
	{
		FrameworkTests.BootEngine();
		MonoBehaviour host = Service.Get<TaskManager>();
		var log = new List<string>();
		var first = new TreeNodeTask(host, Steps(log, "trunk 1", 3));
		first.addNextBranch(Steps(log, "branch 1", 6));
		var second = new TreeNodeTask(host, Steps(log, "trunk 2", 1));
		second.setParent(first);
		var tree = new TreeTask(host, true);
		tree.addNode(first);
		tree.addNode(second);
		tree.addNode(Steps(log, "trunk 3", 1));
		tree.Start();
		Assert.True(EngineHost.RunUntil(() => !tree.Running, 2f));
		// Trunk 2, a child of trunk 1, starts alongside branch 1 once trunk 1 ends. Trunk 3 waits
		// until both trunk 2 and branch 1 have ended.
		Assert.Equal(new[] { "start trunk 1", "end trunk 1", "start branch 1", "start trunk 2", "end trunk 2", "end branch 1", "start trunk 3", "end trunk 3" }, log);

		var empty = new TreeTask(host, true);
		empty.Start();
		// An empty tree still ends, with no trunk left running.
		Assert.True(EngineHost.RunUntil(() => !empty.Running && !empty.isTrunkRunning, 1f));

		// A branch given to addNode keeps the tree running until it ends too.
		log.Clear();
		// Without the flag, branch A still keeps the tree running past trunk B until its six
		// frames end.
		var branched = new TreeTask(host);
		branched.addNode(Steps(log, "trunk A", 1), new Task(host, Steps(log, "branch A", 6)));
		branched.addNode(Steps(log, "trunk B", 1));
		branched.Start();
		Assert.True(EngineHost.RunUntil(() => !branched.Running, 2f));
		Assert.Equal("end branch A", log[log.Count - 1]);
	}
}
