namespace ObriTro
{
	public static class ObriTroConstants
	{
		/// <summary>
		/// Sent as the GCLIENTID header to ServerType.GameServer; GameLoader.Configure empties it.
		/// </summary>
		public static string GameServerClientId = string.Empty;

		/// <summary>
		/// Names the kept log file (D.SaveLog); GameLoader.Configure sets it from the game.
		/// </summary>
		public static string LogType = "game";

		public const string VersionInfoFileName = "version_info";
	}
}
