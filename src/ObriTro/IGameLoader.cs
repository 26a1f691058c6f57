using System;

namespace ObriTro
{
	/// <summary>
	/// The game side of GameLoader: configuration it asks for and the progress it reports.
	/// </summary>
	public interface IGameLoader
	{
		string GetClientAppKey();
		string GetLogType();
		Type GetGameMetaManager();
		IGameState GetGamePlayerHandler();
		void GameInitializingProgress(GameLoadingStatus status, int completedCount, int totalCount);
		void CurrentProgress(GameLoadingStatus status);
		void LoadingFailed(GameLoadingStatus lastStatus, ResponseStatus status);
		void ShowPopup(StatusCode code);
		void StartGame();
	}

	/// <summary>
	/// Builds the player stored in a save slot.
	/// </summary>
	public interface IGameState
	{
		Player GetPlayer(int slotID);
	}
}
