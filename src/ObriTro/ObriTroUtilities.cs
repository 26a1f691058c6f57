using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;
using UnityEngine;

namespace ObriTro
{
	public static class ObriTroUtilities
	{
		private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static ConfigData s_configData;

		public static string Platform
		{
			get { return Application.platform.ToString(); }
		}

		public static bool IsNetworkNotAvailable()
		{
			return Application.internetReachability == NetworkReachability.NotReachable;
		}

		/// <summary>
		/// Lower-case hex MD5 of the bytes followed by the UTF-8 salt.
		/// </summary>
		public static string calculateServerChecksum(byte[] data, string salt)
		{
			byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
			byte[] all = new byte[data.Length + saltBytes.Length];
			Buffer.BlockCopy(data, 0, all, 0, data.Length);
			Buffer.BlockCopy(saltBytes, 0, all, data.Length, saltBytes.Length);
			return Convert.ToHexString(MD5.HashData(all)).ToLowerInvariant();
		}

		public static string EncodeBytesToBase64(byte[] bytes)
		{
			return Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// "key=value" pairs joined by '&amp;', keys and values percent-escaped.
		/// </summary>
		public static string EscapeQueryStringFromDictionary(Dictionary<string, string> dict)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kvp in dict)
			{
				if (sb.Length > 0)
				{
					sb.Append('&');
				}
				sb.Append(Uri.EscapeDataString(kvp.Key)).Append('=').Append(Uri.EscapeDataString(kvp.Value ?? string.Empty));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The JSON body of a game-server request: the given fields, "GB_DEFAULT" (the device and
		/// session fields, with "game_configs" when config is set and "player_token" when
		/// withPlayerToken is set and a player key is known), and "custom_data" (the player's
		/// GetCustomData) when withCustomData is set and a player is loaded.
		/// </summary>
		public static string GetPostData(Dictionary<string, object> data, bool withCustomData, bool withPlayerToken, bool config)
		{
			GameStateManager state = Service.Get<GameStateManager>();
			Dictionary<string, object> post = data != null ? new Dictionary<string, object>(data) : new Dictionary<string, object>();
			Dictionary<string, object> gbDefault = state.m_GB_DEFAULT.toDictionary(config);
			if (withPlayerToken && state.m_GB_DEFAULT.player_key != null)
			{
				gbDefault["player_token"] = UtilityBinding.getPlayerToken(state.m_GB_DEFAULT.player_key);
			}
			post["GB_DEFAULT"] = gbDefault;
			if (withCustomData && state.GamePlayer != null)
			{
				post["custom_data"] = state.GamePlayer.GetCustomData();
			}
			return JsonWriter.Serialize(post);
		}

		/// <summary>
		/// The fields every account-server request carries: app key, device, platform, the e_token
		/// when set, and the player's BELRENEX access info when there is one.
		/// </summary>
		public static Dictionary<string, string> GetDeviceAndTokenParams()
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("client_key", ObriTroDomain.ClientAppKey);
			param.Add("device_id", SystemInfo.deviceUniqueIdentifier);
			param.Add("platform", Platform);
			if (HttpTask.e_token != null)
			{
				param.Add("e_token", HttpTask.e_token);
			}
			foreach (KeyValuePair<string, object> kvp in GetBELRENEXAccessInfo())
			{
				param.Add(kvp.Key, Convert.ToString(kvp.Value));
			}
			return param;
		}

		/// <summary>
		/// BELRENEXAccessToken and BELRENEXUserId of the loaded player; empty when it has no token.
		/// </summary>
		public static Dictionary<string, object> GetBELRENEXAccessInfo()
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			Player player = Service.Get<GameStateManager>().GamePlayer;
			if (player != null && !string.IsNullOrEmpty(player.BELRENEXLiveToken))
			{
				info.Add("BELRENEXAccessToken", player.BELRENEXLiveToken);
				info.Add("BELRENEXUserId", player.BELRENEXLiveUserID);
			}
			return info;
		}

		public static string GetNetwork(NetworkType type)
		{
			return type.ToString().ToLowerInvariant();
		}

		public static string getPlayerKey()
		{
			return UtilityBinding.getPlayerKey();
		}

		public static void setConfigData(ConfigData data)
		{
			s_configData = data;
		}

		public static string GameStateFileName()
		{
			return "game_state";
		}

		public static bool CheckForExists(string path, string fileName)
		{
			return File.Exists(Path.Combine(path, fileName));
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC.
		/// </summary>
		public static double GetCurrentTime()
		{
			return (DateTime.UtcNow - s_epoch).TotalSeconds;
		}

		public static long CurrentTimeStamp()
		{
			return (long)GetCurrentTime();
		}

		/// <summary>
		/// The loaded player's estimate of server time minus client time, in seconds; 0 without one.
		/// </summary>
		public static double GetCurrentServerTimeDiff()
		{
			Player player = Service.Get<GameStateManager>().GamePlayer;
			return player != null ? player.server_time_difference : 0;
		}

		public static DateTime ConvertFromUnixTimestamp(double timestamp)
		{
			return s_epoch.AddSeconds(timestamp);
		}

		public static float RootScreenWidth()
		{
			return Screen.width;
		}

		public static float RootScreenHeight()
		{
			return Screen.height;
		}
	}
}
