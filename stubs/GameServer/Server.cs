// Stand-in for the game server: answers on 127.0.0.1 the requests the ObriTro client's ServerService builds
// (bodies {"GB_ZIP_DATA": base64(zlib(json))}, GB_CHECKSUM on requests and replies, zlib JSON replies), keeps its
// players in memory, and serves files for the downloader and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		sealed class Account
		{
			public string Key, PlayerToken, SessionToken, Name, SocialId;
			public int Level, Exp, Currency, Purchased, Spent, SocialType;
			public long LastLogin;
		}

		/// <summary>A refusal sent through the HTTP status and the HTTP_CODE / Status headers.</summary>
		sealed class Refusal : Exception
		{
			public readonly int Http, Code;
			public Refusal(int http, int code, string message) : base(message) { Http = http; Code = code; }
		}

		const int Success = 1, Forbidden = 403, MaintenanceMode = 503, SocialAlreadyBound = 1002, UnknownError = 1099;

		readonly HttpListener listener = new HttpListener();
		readonly string salt;
		readonly object gate = new object();
		readonly Dictionary<string, Account> players = new Dictionary<string, Account>();
		readonly Dictionary<string, int> paid = new Dictionary<string, int>();
		readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		int issued;

		/// <summary>Listens on 127.0.0.1 at the given port, or at a free one when port is 0.</summary>
		public Server(string salt, int port = 0)
		{
			this.salt = salt;
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseUrl = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(BaseUrl + "/");
			listener.Start();
			listener.BeginGetContext(Accept, null);
		}

		public string BaseUrl { get; }

		/// <summary>While set, every game-server request is refused with 503 (MAINTANCE_MODE).</summary>
		public bool InMaintenance { get; set; }

		/// <summary>The store has been paid for this transaction: its first verification tops the player up by amount.</summary>
		public void MarkPaid(string transactionId, int amount)
		{
			lock (gate) paid[transactionId] = amount;
		}

		/// <summary>Serves data at BaseUrl/files/name.</summary>
		public void PutFile(string name, byte[] data)
		{
			lock (gate) files[name] = data;
		}

		public void Dispose()
		{
			listener.Close();
		}

		void Accept(IAsyncResult ar)
		{
			HttpListenerContext c;
			try { c = listener.EndGetContext(ar); listener.BeginGetContext(Accept, null); }
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
			try { Handle(c); }
			catch (Refusal r) { Send(c.Response, r.Http, null, r.Code, r.Message); }
			catch (Exception e) { Send(c.Response, 500, null, UnknownError, e.Message); }
		}

		void Handle(HttpListenerContext c)
		{
			string path = c.Request.Url.AbsolutePath;
			if (path.StartsWith("/files/"))
			{
				byte[] file;
				lock (gate) files.TryGetValue(path.Substring(7), out file);
				Send(c.Response, file == null ? 404 : 200, file);
				return;
			}
			if (InMaintenance) throw new Refusal(503, MaintenanceMode, "Down for maintenance");
			JsonObject reply;
			if (path == "/time")
				reply = new JsonObject { ["time"] = Now };
			else
			{
				byte[] raw;
				using (var ms = new MemoryStream()) { c.Request.InputStream.CopyTo(ms); raw = ms.ToArray(); }
				if (c.Request.QueryString["GB_CHECKSUM"] != Checksum(raw)) throw new Refusal(403, Forbidden, "Bad checksum");
				JsonObject request;
				try
				{
					string zipped = (string)JsonNode.Parse(raw)["GB_ZIP_DATA"];
					using (var z = new ZLibStream(new MemoryStream(Convert.FromBase64String(zipped)), CompressionMode.Decompress))
						request = JsonNode.Parse(z).AsObject();
				}
				catch (Exception) { throw new Refusal(400, UnknownError, "Bad request"); }
				lock (gate) reply = Answer(path, request);
				if (reply["session_token"] != null) c.Response.AppendCookie(new Cookie("GBSESSION", (string)reply["session_token"], "/"));
			}
			reply["status_data"] ??= Status(Success, "OK");
			reply["config_data"] = new JsonObject { ["_id"] = 1, ["dlc_base_url"] = BaseUrl + "/files/", ["languages"] = "EN" };
			byte[] body;
			using (var ms = new MemoryStream())
			{
				using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(Encoding.UTF8.GetBytes(reply.ToJsonString()));
				body = ms.ToArray();
			}
			c.Response.Headers["GB_CHECKSUM"] = Checksum(body);
			Send(c.Response, 200, body);
		}

		/// <summary>The reply to one game-server call, worked out from the request and the players kept here.</summary>
		JsonObject Answer(string path, JsonObject request)
		{
			string key = (string)request["GB_DEFAULT"]?["player_key"];
			Account me = key != null && players.TryGetValue(key, out Account found) ? found : null;
			string socialId = (string)request["social_id"];
			switch (path)
			{
				case "/login":
					me = new Account { Key = "player-" + ++issued, Level = 1, LastLogin = (long)request["time"] };
					NewTokens(me);
					players[me.Key] = me;
					Record(me, request);
					return Fields(me, true);
				case "/session":
				case "/connect":
					Record(Known(me), request);
					me.LastLogin = Now;
					return Fields(me, false);
				case "/social/map":
					Known(me);
					Account owner = players.Values.FirstOrDefault(p => p.SocialId == socialId);
					if (owner != null && owner != me)
						return new JsonObject { ["status_data"] = Status(SocialAlreadyBound, "This social account is bound to another player") };
					me.SocialId = socialId;
					me.SocialType = (int)request["social_type"];
					me.Name = (string)request["name"];
					return Fields(me, false);
				case "/social/migrate":
					Account bound = players.Values.FirstOrDefault(p => p.SocialId == socialId);
					if (bound == null)
						return new JsonObject { ["status_data"] = Status(UnknownError, "No player is bound to this social account") };
					NewTokens(bound);
					return Fields(bound, true);
				case "/device/migrate":
					Known(me).LastLogin = Now;
					return Fields(me, false);
				case "/iap/verify":
					Known(me);
					string transaction = (string)request["transaction_id"] ?? "";
					if (!paid.Remove(transaction, out int amount))
						return new JsonObject { ["status_data"] = Status(UnknownError, "Receipt refused"), ["topup_amount"] = 0 };
					me.Currency += amount;
					me.Purchased += amount;
					me.Spent++;
					JsonObject reply = Fields(me, false);
					reply["topup_amount"] = amount;
					reply["sync_data"] = new JsonObject {
						["primary_currency"] = me.Currency, ["primary_currency_purchased"] = me.Purchased,
						["total_primary_currency_purchased"] = me.Purchased, ["seq_spending_transaction"] = me.Spent };
					return reply;
				default:
					return new JsonObject();
			}
		}

		static Account Known(Account account)
		{
			if (account == null) throw new Refusal(403, Forbidden, "Session is not valid");
			return account;
		}

		/// <summary>Keeps the name, level and experience the client reports in custom_data.</summary>
		static void Record(Account account, JsonObject request)
		{
			JsonNode custom = request["custom_data"];
			if (custom == null) return;
			if (!string.IsNullOrEmpty((string)custom["name"])) account.Name = (string)custom["name"];
			account.Level = (int?)custom["level"] ?? account.Level;
			account.Exp = (int?)custom["exp"] ?? account.Exp;
		}

		static void NewTokens(Account account)
		{
			account.PlayerToken = Guid.NewGuid().ToString("N");
			account.SessionToken = Guid.NewGuid().ToString("N");
		}

		static JsonObject Fields(Account a, bool tokens)
		{
			var reply = new JsonObject {
				["player_key"] = a.Key, ["server_identifier"] = "stand-in-1", ["last_login"] = a.LastLogin, ["account_type"] = 0,
				["language"] = 0, ["name"] = a.Name, ["level"] = a.Level, ["exp"] = a.Exp, ["social_id"] = a.SocialId,
				["social_type"] = a.SocialType, ["primary_currency"] = a.Currency, ["primary_currency_purchased"] = a.Purchased,
				["seq_spending_transaction"] = a.Spent };
			if (tokens)
			{
				reply["player_token"] = a.PlayerToken;
				reply["session_token"] = a.SessionToken;
			}
			return reply;
		}

		static JsonObject Status(int code, string message)
		{
			return new JsonObject { ["status_no"] = code, ["status_message"] = message, ["time"] = Now };
		}

		static long Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		string Checksum(byte[] data)
		{
			return Convert.ToHexString(MD5.HashData(data.Concat(Encoding.UTF8.GetBytes(salt)).ToArray())).ToLowerInvariant();
		}

		static void Send(HttpListenerResponse res, int status, byte[] body, int code = 0, string message = null)
		{
			try
			{
				res.StatusCode = status;
				if (code != 0)
				{
					res.Headers["HTTP_CODE"] = code.ToString();
					res.Headers["Status"] = message;
				}
				body ??= new byte[0];
				res.ContentLength64 = body.Length;
				res.OutputStream.Write(body, 0, body.Length);
				res.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException) { }
		}
	}
}
