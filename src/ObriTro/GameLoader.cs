using System;
using System.Collections.Generic;
using Zero;
using UnityEngine;
using JsonFx.Json;
using Ionic.Zlib;
using UnityExtensions;
namespace ObriTro
{
	/// <summary>
	/// Lazily created singleton that drives loading through the statuses GetTime, Login (first session
	/// only), Connect and Fetched_User_Data, and reports progress and failures to the configured
	/// IGameLoader.
	/// </summary>
	public class GameLoader
	{
		private static GameLoader s_instance;

		bool m_isConfigured;
		IGameLoader m_gameLoader;
		public IGameLoader LoaderDelegate{
			get{return m_gameLoader;}
		}

		GameLoadingStatus m_loadingStatus;

		GameStateManager m_gamestate;

		MetaManager m_metaManager;
		public MetaManager MetaDataManager
		{
			get{ return m_metaManager;}
			set{m_metaManager = value;}
		}

        private MapSocialRequest _currentSocialRequestData;
        public MapSocialRequest CurrentSocialRequestData
        {
            get { return _currentSocialRequestData; }
        }
    

    #region Getters

    public GameLoadingStatus CurrentLoadingStatus
	{
		get { return m_loadingStatus; }
		
	}

	/// <summary>
	/// The constructor reads GameStateManager from Service once, so the first access decides which
	/// instance every later step uses.
	/// </summary>
	public static GameLoader Instance
	{
		get{
			if ( s_instance == null ) s_instance = new GameLoader();

			return s_instance;
		}
	}
	public GameStateManager GameStateManager
	{
		get { return m_gamestate; }
		
	}

	#endregion

	private GameLoader()
	{
		m_isConfigured = true;
		m_gameLoader = null;
		m_metaManager = null;
		m_gamestate = Service.Get<GameStateManager>();
		m_loadingStatus = GameLoadingStatus.None;
	}

	/// <summary>
	/// This function configures the ObriTro Client Lib which should be done by the
	/// 1. First time when games start
	/// 2. If the game need to be configured to different setting
	/// </summary>
	/// <param name="p_delegate">P_delegate.</param>
	public void Configure(IGameLoader p_delegate)
	{
		// A null delegate is stored as it is and skips all setup, leaving any meta manager from an
		// earlier call in place.
		m_gameLoader = p_delegate;

		if (m_gameLoader != null)
		{
			// fill authentication configuration
			ObriTroDomain.ClientAppKey       = m_gameLoader.GetClientAppKey();
			ObriTroConstants.GameServerClientId = string.Empty; // no client id for mobile games as yet
			ObriTroConstants.LogType            = m_gameLoader.GetLogType();
			
			// server base url is populated when build meta data fetched
			ObriTroDomain.GameServerBaseUrl     = string.Empty;
			
			// create meta data manager which parses and fetches meta data
			Type metaClass = m_gameLoader.GetGameMetaManager();
			// The type from GetGameMetaManager must derive from MetaManager and have a public
			// parameterless constructor, or the cast or CreateInstance throws.
			m_metaManager = (MetaManager) Activator.CreateInstance(metaClass);
			
			// meta retreival : Call this function only once when all about the game is done please
			// configure need to check the meta version with live version and fetch
			// if metadata object is already intantiated only loading
			m_metaManager.LoadFromDisk();
		}
	}
	/// <summary>
	/// Internals the loading progress.
	/// </summary>
	/// <param name="completedCount">Completed count.</param>
	/// <param name="totalCount">Total count.</param>
	public void InternalLoadingProgress(int completedCount, int totalCount)
	{
		// Only a finished count (e.g. 3 of 3) while the status is None marks the loader
		// configured.
		if (m_loadingStatus == GameLoadingStatus.None && completedCount == totalCount)
		{
			m_isConfigured = true;
		}
		
		if (m_gameLoader != null)
		{
			// Progress is forwarded on every call, whether or not the counts are equal.
			m_gameLoader.GameInitializingProgress(m_loadingStatus, completedCount, totalCount);
		}
	}
	/// <summary>
	/// This function is used by the client App to initiate game loading process
	/// </summary>
	/// <param name="slotID">Slot ID.</param>
	public void LoadGame(int slotID)
	{
		if (!m_isConfigured)
		{
			Debug.Log("Game Loader is not configured. Please configure it first");
			if (m_gameLoader != null)
			{
				ResponseStatus status = new  ResponseStatus(StatusCode.GAME_LOADER_NOT_CONFIGURED, string.Empty);
				m_gameLoader.LoadingFailed(m_loadingStatus, status);
			}
		}
		else
		{
			//updating the player state and putting in game state manager. All Services can get the data from there.
			IGameState playerHandler = new GamePlayerHandler();
			if (playerHandler != null ) {
				
				// The slot's player becomes the shared state for all services before the key
				// check, and is cleared again on a mismatch.
				m_gamestate.GamePlayer = playerHandler.GetPlayer(slotID);
				
				// for re-install case verify the player key and the playerID stored in same slot is same or not
				string loc_playerKey = UtilityBinding.getPlayerKey();
				// The check is skipped when either the stored key or the save's user id is empty,
				// so a first run or a save without an id passes.
				if (!string.IsNullOrEmpty(loc_playerKey) && !string.IsNullOrEmpty(m_gamestate.GamePlayer.game_user_id))
				{
					if ( loc_playerKey != m_gamestate.GamePlayer.game_user_id)
					{
						// With no player, CheckGameLoaded reports GAME_STATE_NOT_LOADED on any
						// later connect.
						m_gamestate.GamePlayer = null;
						
						ResponseStatus gamestate = new ResponseStatus(StatusCode.GAME_STATE_PLAYER_KEY_MISMATCH, string.Empty);
						LoaderDelegate.LoadingFailed(m_loadingStatus, gamestate);
						return;
					}
				}
			}
			m_loadingStatus = GameLoadingStatus.GetTime;
			Service.Get<ServerService>().GetTime(0, new BELRENEXAction(this.GetTimeCompleted));
		}
	}

	/// <summary>
	/// When user updates data in offline mode on device, this would be help call for client game
	/// to let the server know device is updated and should merge server copy with the client copy.
	/// </summary>
	public void MigrateDevice()
	{
		// On success, MigrateDeviceCompleted moves the online times and marks the player dirty so
		// the next save writes them.
		Service.Get<ServerService>().MigrateDevice(0, new BELRENEXAction(this.MigrateDeviceCompleted)); 
	}

	public void MapSocial(string name, string social_id, TYPE_SOCIAL social_type)
    {
        // MigrateSocial resends these same values, so MapSocial must run before it.
        _currentSocialRequestData = new MapSocialRequest();
        _currentSocialRequestData.name = name;
        _currentSocialRequestData.social_id = social_id;
        _currentSocialRequestData.social_type = social_type;

        PopupService loc_popupService = Service.Get<PopupService>();
        if (null != loc_popupService)
        {
            // The polling indicator is hidden in MapSocialCompleted, or below if sending throws.
            loc_popupService.ShowPolling();
        }

        try{
		    Service.Get<ServerService>().MapSocial(name, social_id, social_type, 0, new BELRENEXAction(this.MapSocialCompleted));
        }catch(Exception ex){
            
            D.Error(ex, false);

            if (null != loc_popupService)
            {
                loc_popupService.HidePolling();
            }
        }
    }

	public void MigrateSocial()
    {
        // Reads _currentSocialRequestData, which only MapSocial sets.
        Service.Get<ServerService>().MigrateSocial(_currentSocialRequestData.name, _currentSocialRequestData.social_id, _currentSocialRequestData.social_type, 0, new BELRENEXAction(this.MigrateSocialCompleted)); 
	}

	#region internal calls

	/// <summary>
	/// Reached through GameStateManager.RestoreComplete after a restore attempt.
	/// </summary>
	public void RestoreGameStateRequestCompleted(bool isSuccess)
	{
        Debug.Log("RestoreGameStateRequestCompleted " + isSuccess);
		if (isSuccess)
		{
            IGameState playerHandler = m_gameLoader.GetGamePlayerHandler();
			if (null != playerHandler)
			{
                try
                {
                    // Restored data is accepted only when its game_user_id matches the player
                    // already loaded. Otherwise the current player stays and loading fails.
                    Player player = playerHandler.GetPlayer(0); // restore should always write in slotID 0
                    if (m_gamestate.GamePlayer != null && m_gamestate.GamePlayer.game_user_id == player.game_user_id)
                    {
                        m_gamestate.GamePlayer = player;
                    }
                    else
                    {
                        ResponseStatus gamestate = new ResponseStatus(StatusCode.GAME_STATE_NOT_LOADED, string.Empty);
                        LoaderDelegate.LoadingFailed(m_loadingStatus, gamestate);
                        return;
                    }
                }
                catch(SystemException ex)
                {
                    Debug.Log(ex.ToString());
                    // A parse failure flags the state corrupt, which tells a broken save apart
                    // from a failed request.
                    m_gamestate.IsCorrupt = true;
                    ResponseStatus gamestate = new ResponseStatus(StatusCode.GAME_STATE_NOT_LOADED, string.Empty);
                    m_gameLoader.LoadingFailed(m_loadingStatus, gamestate);
                    return;
                }
			}

			// since this function is re running slotLoading again now, we need the loading state to idle
			m_loadingStatus = GameLoadingStatus.None;

			// continue with preferred state
            LoadGame(99); // LoadGame should always happen from slot 99
		}
		else
		{
			if (m_gameLoader != null)
			{
				ResponseStatus gamestate = new ResponseStatus(StatusCode.GAME_STATE_NOT_LOADED, string.Empty);
				m_gameLoader.LoadingFailed(m_loadingStatus, gamestate);
			}
		}
	}

	#endregion

	#region Private API's
	/// <summary>
	/// The server time picks the next step. A player with no game_user_id has never logged in and
	/// goes to Login (1 of 3). Otherwise its ids are copied into GB_DEFAULT and Connect starts (2
	/// of 3).
	/// </summary>
	private void GetTimeCompleted(object[] param)
	{
		HttpResponse httpResponse = param[0] as HttpResponse;
		object time = null;
		// No response data or no "time" key leaves time null, and the load fails with the
		// response's status.
		if (httpResponse.ResponseData != null)
		{
			Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(httpResponse.ResponseData);
			dict.TryGetValue("time", out time);
		}
		
		if (time != null)
		{
			// Convert.ToInt64 accepts whichever numeric type the JSON reader produced, int or
			// long.
			long min_time = Convert.ToInt64((time));

			//update the time
			m_gamestate.GamePlayer.previous_online_time = m_gamestate.GamePlayer.last_online_time;
			m_gamestate.GamePlayer.last_online_time = min_time;
			m_gamestate.GamePlayer.server_time = min_time;
			
			if (m_gamestate.GamePlayer.game_user_id == null)
			{
				// Login to server to get the id first as it was first session
				m_gamestate.GamePlayer.previous_online_time = min_time;
				m_loadingStatus = GameLoadingStatus.Login;
				Service.Get<ServerService>().Login(1, min_time, new BELRENEXAction(this.LoginCompleted));
				InternalLoadingProgress(1, 3);
			}
			else
			{
				// GB_DEFAULT necessary things are set here
				m_gamestate.m_GB_DEFAULT.player_key        = m_gamestate.GamePlayer.game_user_id;
				m_gamestate.m_GB_DEFAULT.server_identifier = m_gamestate.GamePlayer.server_identifier;
				m_gamestate.m_GB_DEFAULT.account_type      = m_gamestate.GamePlayer.account_type.ToString();
				
				m_loadingStatus = GameLoadingStatus.Connect;
				Service.Get<ServerService>().Session(1, new BELRENEXAction(this.ConnectCompleted));
				InternalLoadingProgress(2, 3);
			}
		}
		else
		{
			if (m_gameLoader != null)
			{
				m_gameLoader.LoadingFailed(m_loadingStatus, httpResponse.status_data);
			}
		}
	}
	/// <summary>
	/// The new player key and tokens are stored on the device before Connect. LoadGame later
	/// compares that stored key with the save's game_user_id.
	/// </summary>
	private void LoginCompleted(object[] param)
	{		
		HttpResponse httpResponse = param[0] as HttpResponse;
		if (httpResponse.IsSuccess())
		{

			LoginResponse resp = JsonReader.Deserialize<LoginResponse>(httpResponse.GetDecodedResponse());

            m_gamestate.m_GB_DEFAULT.player_key        = resp.player_key;
            m_gamestate.m_GB_DEFAULT.server_identifier = resp.server_identifier;
			m_gamestate.GamePlayer.server_identifier = resp.server_identifier;
			m_gamestate.GamePlayer.processServerResponse(resp);
			
			// Login successfull save player key 
			UtilityBinding.storePlayerKey(resp.player_key);
			// Both tokens are stored under the player key they belong to.
			UtilityBinding.storePlayerToken(resp.player_key, resp.player_token);
			UtilityBinding.storeSessionToken(resp.player_key, resp.session_token);

			m_loadingStatus = GameLoadingStatus.Connect;
			Service.Get<ServerService>().Session(1, new BELRENEXAction(this.ConnectCompleted));
			InternalLoadingProgress(2, 3);

			if (m_gameLoader != null)
			{
				m_gameLoader.CurrentProgress(m_loadingStatus);
			}
		}
		else
		{
			if (m_gameLoader != null)
			{
				m_gameLoader.LoadingFailed(m_loadingStatus, httpResponse.status_data);
			}
		}
	}
	/// <summary>
	/// Applies the player data and config from the session. It can stop at a reset, force-update or
	/// other-device popup before checking that the player and meta data are both loaded.
	/// </summary>
	private void ConnectCompleted(object[] param)
	{
		HttpResponse httpResponse = param[0] as HttpResponse;
		if (httpResponse.IsSuccess()) 
		{
			LoginResponse resp = JsonReader.Deserialize<LoginResponse>(httpResponse.GetDecodedResponse());

			m_gamestate.GamePlayer.processServerResponse(resp);
			ObriTroUtilities.setConfigData(httpResponse.config_data);

			// Stops without changing the status, so retry resends Session.
			if (resp.reset_data == 1)
			{
				m_gameLoader.ShowPopup(StatusCode.GAME_STATE_RESET);
				return;
			}

			if (!string.IsNullOrEmpty(httpResponse.config_data.live_version))
			{
				//new version is available
				Version current_version = new Version(UtilityBinding.getBundleVersion());
				// Both strings must parse as System.Version, or the constructor throws. Installed
				// 1.4.2 against live 2.0 forces an update, against 1.5.0 it prompts and continues,
				// and against 1.4.3 nothing happens.
				Version live_version = new Version(httpResponse.config_data.live_version);

				if(current_version < live_version)
				{
					if(current_version.Major < live_version.Major)
					{
						m_gameLoader.ShowPopup(StatusCode.FORCE_UPDATE);
						return;
					}
					else if(current_version.Minor < live_version.Minor)
					{
						m_gameLoader.ShowPopup(StatusCode.PROMPT_UPDATE);
						// no need to return its not a bad thing if the poup doesnt shows.
					}
				}
			}
			
			// Languages load only when config lists some and SqlText is not yet initialised.
			if(!string.IsNullOrEmpty(httpResponse.config_data.languages) && !Service.Get<SqlText>().IsInit())
			{
				Service.Get<SqlText>().LoadLanguageSetting();
			}
			
			StatusCode status = CheckGameLoaded();
			if (status == StatusCode.SUCCESS)
			{
				m_loadingStatus = GameLoadingStatus.Fetched_User_Data;
				InternalLoadingProgress(3, 3); // slot loading its done
				if (m_gameLoader != null)
				{
					m_gameLoader.CurrentProgress(m_loadingStatus);
				}
			}
			else
			{
				if (m_gameLoader != null)
				{
					ResponseStatus gamestate = new ResponseStatus(status, string.Empty);
					m_gameLoader.LoadingFailed(m_loadingStatus, gamestate);
				}
			}
		}
		else
		{
			// Another device holding the session shows a popup instead of a failure, and the
			// status stays Connect.
			if ( httpResponse.Status == StatusCode.PLAYING_FROM_OTHER_DEVICE)
			{
				m_gameLoader.ShowPopup(httpResponse.Status);
				return;
			}

			if (m_gameLoader != null)
			{
				m_gameLoader.LoadingFailed(m_loadingStatus, httpResponse.status_data);
			}
		}
	}
    
    private void MapSocialCompleted(object[] param)
    {
        // Hidden first so the indicator clears on both success and failure.
        PopupService loc_popupService = Service.Get<PopupService>();
        if (null != loc_popupService)
        {
            loc_popupService.HidePolling();
        }

        HttpResponse httpResponse = param[0] as HttpResponse;
        if (httpResponse.IsSuccess()) 
        {
            LoginResponse resp = JsonReader.Deserialize<LoginResponse>(httpResponse.GetDecodedResponse());

            m_gamestate.GamePlayer.processServerResponse(resp);
            
            m_gameLoader.StartGame();
        }
        else
        {

            // A social account already bound to a player shows a popup instead of a failure.
            if ( httpResponse.Status == StatusCode.SOCIAL_ALREADY_BOUND)
            {
                m_gameLoader.ShowPopup(httpResponse.Status);
                return;
            }

            if (m_gameLoader != null)
            {
                m_gameLoader.LoadingFailed(m_loadingStatus, httpResponse.status_data);
            }
        }
    }

    /// <summary>
    /// The server may return a different player, so its key and tokens replace the stored ones.
    /// </summary>
    private void MigrateSocialCompleted(object[] param)
	{
        HttpResponse httpResponse = param[0] as HttpResponse;
		if(httpResponse.IsSuccess()) 
		{
			string response = httpResponse.GetDecodedResponse();
			Debug.Log("MigrateSocial successful");
			LoginResponse resp = JsonReader.Deserialize<LoginResponse>(response);
			// Login successfull save player key 
			UtilityBinding.storePlayerKey(resp.player_key);
			UtilityBinding.storePlayerToken(resp.player_key, resp.player_token);
			UtilityBinding.storeSessionToken(resp.player_key, resp.session_token);
			m_gamestate.GamePlayer.processServerResponse(resp);
			
			m_gamestate.GamePlayer.server_identifier = resp.server_identifier;

			// GB_DEFAULT is rebuilt from the same response, then given values from the previous
			// object through SetClientValues.
			GB_DEFAULT def = JsonReader.Deserialize<GB_DEFAULT>(response);
			def.SetClientValues(m_gamestate.m_GB_DEFAULT);
			m_gamestate.m_GB_DEFAULT = def;
			m_gamestate.GamePlayer.previous_online_time = m_gamestate.GamePlayer.last_online_time;
			// CheckDirtyData writes the migrated state on its next pass once the player is dirty.
			m_gamestate.GamePlayer.IsDirty = true;
		}
		else
		{
            Debug.Log("MigrateSocial failed");
			if (m_gameLoader != null)
			{
				m_gameLoader.LoadingFailed(m_loadingStatus, httpResponse.status_data);
			}
		}

	}

	/// <summary>
	/// Only the online times change. The rest of the player stays as loaded.
	/// </summary>
	private void MigrateDeviceCompleted(object[] param)
	{
        HttpResponse httpResponse = param[0] as HttpResponse;
		if(httpResponse.IsSuccess()) 
		{
			string response = httpResponse.GetDecodedResponse();
			Debug.Log("MigrateDevice successful");
			LoginResponse resp = JsonReader.Deserialize<LoginResponse>(response);
			m_gamestate.GamePlayer.previous_online_time = m_gamestate.GamePlayer.last_online_time;
			m_gamestate.GamePlayer.last_online_time = resp.last_login;
			m_gamestate.GamePlayer.IsDirty = true;
		}
		else
		{
			Debug.Log("MigrateDevice failed");
			if (m_gameLoader != null)
			{
				m_gameLoader.LoadingFailed(m_loadingStatus, httpResponse.status_data);
			}
		}
	}
	#endregion

	#region retry
	/// <summary>
	/// load game from the last saved state...
	/// </summary>
	public void retry()
	{
		// Resumes from the step that last set the status. Login restarts at GetTime because Login
		// needs the server time. Connected or fetched statuses do nothing.
		switch(m_loadingStatus)
		{
			case GameLoadingStatus.None:
				LoadGame(99);
				break;
			case GameLoadingStatus.GetTime:
			case GameLoadingStatus.Login:
				Service.Get<ServerService>().GetTime(0, new BELRENEXAction(this.GetTimeCompleted));
				break;
			case GameLoadingStatus.Connect:
				Service.Get<ServerService>().Session(1, new BELRENEXAction(this.ConnectCompleted));
				break;
			case GameLoadingStatus.Connected_As_Guest:
			case GameLoadingStatus.Connected_As_FB_User:
				break;
			case GameLoadingStatus.Fetched_User_Data:
				break;
		}
	}
	#endregion

	private void LoginToBELRENEXLiveRequestCompleted(object[] param)
	{
        HttpResponse httpResponse = param[0] as HttpResponse;
        Debug.Log("loginToBELRENEXLiveRequestCompleted status " + httpResponse.Status);

		if (httpResponse.IsSuccess())
		{
		}
		else
		{
			if (m_gameLoader != null)
			{
				m_gameLoader.LoadingFailed(m_loadingStatus, httpResponse.status_data);
			}
		}
	}
	
	private void UserInfoRequestCompleted(object[] param)
	{
    }

    /// <summary>
    /// Checks the game loaded. If user state and meta data are loaded
    /// </summary>
    /// <returns>The status of the loaded game.</returns>
    private StatusCode CheckGameLoaded()
    {
		StatusCode status = StatusCode.SUCCESS;
		if (m_gamestate.GamePlayer == null)
		{
			status = StatusCode.GAME_STATE_NOT_LOADED;
		}
		else
		{
			if (!m_metaManager.IsMetaDataLoaded())
			{
				status = StatusCode.META_DATA_NOT_LOADED;
			}
		}
		
		return status;
    }
		
	}
}
