/// <summary>
/// Registers every scene builder with the SceneManager and every prefab builder with Resources, as
/// the Unity editor's build would hold them.
/// </summary>
public static partial class GameLayouts
{
	public static void Register()
	{
		RegisterScenes();
		RegisterStoryPrefabs();
		RegisterPopups();
	}

	static partial void RegisterScenes();
	static partial void RegisterStoryPrefabs();
	static partial void RegisterPopups();
}
