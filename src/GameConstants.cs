public static class GameConstants
{
	/// <summary>
	/// The localized-text database in StreamingAssets; SqlText copies it to persistentDataPath.
	/// </summary>
	public const string SQLITE_DB_FILE_NAME = "LocalizedText.db";
}

public static class LocalizationConstant
{
	/// <summary>
	/// Token SceneStarter looks up to check the text database opens.
	/// </summary>
	public const string START_TEXT = "START_TEXT";
}
