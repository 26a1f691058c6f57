namespace ObriTro
{
	/// <summary>
	/// Request and loading results. Server codes arrive as status_data.status_no in a reply body or
	/// as the HTTP_CODE header of a failed request; the 2xxx codes are raised on the client.
	/// </summary>
	public enum StatusCode
	{
		UNKNOWN = 0,
		SUCCESS = 1,
		Success = SUCCESS,
		Forbidden = 403,
		MAINTANCE_MODE = 503,
		PLAYING_FROM_OTHER_DEVICE = 1001,
		SOCIAL_ALREADY_BOUND = 1002,
		GAME_STATE_RESET = 1003,
		UNKNOW_ERROR = 1099,
		CONNECTION_PROBLEM = 2001,
		GAME_LOADER_NOT_CONFIGURED = 2002,
		GAME_STATE_NOT_LOADED = 2003,
		GAME_STATE_PLAYER_KEY_MISMATCH = 2004,
		META_DATA_NOT_LOADED = 2005,
		FORCE_UPDATE = 2006,
		PROMPT_UPDATE = 2007,
	}

	public enum GameLoadingStatus
	{
		None,
		Configured,
		GetTime,
		Login,
		Connect,
		Connected_As_Guest,
		Connected_As_FB_User,
		Fetched_User_Data,
	}

	public enum ServerType
	{
		ObriTro,
		GameServer,
		BELRENEXLive,
	}

	public enum RequestType
	{
		GET,
		POST,
	}

	/// <summary>
	/// Sent as a byte; other social networks are plain numbers above 0.
	/// </summary>
	public enum TYPE_SOCIAL
	{
		TYPE_NONE = 0,
	}

	public enum AccountType
	{
		Guest = 0,
	}

	public enum NetworkType
	{
		BELRENEXLive,
		Facebook,
	}

	public enum Device_Type
	{
		GooglePlay = 1,
	}
}
