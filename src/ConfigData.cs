/// <summary>
/// Holds config fields such as DLC URL, upload intervals, live version and languages.
/// </summary>
public sealed class ConfigData {
	public int _id;
	public string localization_file_name;
	public string dlc_base_url;
	public int game_state_upload_delta;
	public int logs_upload_delta;
	public string live_version;
	public string cognito_pool_id;
	public string languages;

}
