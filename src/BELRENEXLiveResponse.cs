/// <summary>
/// Response fields: status text, info, status number, token and game user id.
/// </summary>
public sealed class BELRENEXLiveResponse{
	public string status;
	public string info;
	public int status_no;
	public string token;
	public string game_user_id;
}
