using UnityEngine;

namespace ObriTro
{
	/// <summary>
	/// The outcome of an HttpTask: its status and message (kept in status_data), the reply text and
	/// what was sent.
	/// </summary>
	public class HttpResponse
	{
		public ResponseStatus status_data;
		public ConfigData config_data;
		public string ResponseData;
		public string url;
		public string post_data;

		public HttpResponse()
		{
			status_data = new ResponseStatus();
		}

		public HttpResponse(StatusCode code, string message)
		{
			status_data = new ResponseStatus(code, message);
		}

		public ServerType ServerType { get; set; }

		public StatusCode Status
		{
			get { return status_data != null ? status_data.status_no : StatusCode.UNKNOWN; }
			set { Data.status_no = value; }
		}

		public string Message
		{
			get { return status_data != null ? status_data.status_message : null; }
			set { Data.status_message = value; }
		}

		private ResponseStatus Data
		{
			get
			{
				if (status_data == null)
				{
					status_data = new ResponseStatus();
				}
				return status_data;
			}
		}

		public bool IsSuccess()
		{
			return Status == StatusCode.SUCCESS;
		}

		/// <summary>
		/// The reply text, or an empty string when the request got none.
		/// </summary>
		public string GetDecodedResponse()
		{
			return ResponseData ?? string.Empty;
		}

		public void print()
		{
			Debug.Log(string.Format("[{0}] {1}\nstatus: {2} {3}", ServerType, url, Status, Message));
		}
	}

	/// <summary>
	/// A game-server reply: besides status_data and config_data it may carry updated meta data and
	/// the player's synced currencies.
	/// </summary>
	public class GameServerResponse<T> : HttpResponse where T : MetaManager
	{
		public T meta_data;
		public PlayerSyncInfo sync_data;

		/// <summary>
		/// Hands new meta data to the game's MetaManager; true while that update is still pending
		/// (the manager then raises MetaManager.OnMetaUpdated).
		/// </summary>
		public bool CheckMetaFiles()
		{
			MetaManager manager = GameLoader.Instance.MetaDataManager;
			return meta_data != null && manager != null && manager.UpdateData(meta_data);
		}

		public void CheckSyncData()
		{
			Player player = Service.Get<GameStateManager>().GamePlayer;
			if (sync_data != null && player != null)
			{
				player.processSyncData(sync_data);
			}
		}
	}
}
