using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using ObriTro;
using UnityExtensions;

/// <summary>
/// Switches between the start screen, the story screen and the end-of-demo screen. Open popups
/// close with the scene they belong to; OnPostSceneLoaded is raised, with the scene name, the frame
/// after a load.
/// </summary>
public class SceneService : CSingleton
{
	public const string START_SCENE = "StartScene";
	public const string VN_SCENE = "VNScene";
	public const string END_DEMO_SCENE = "EndDemoScene";
	private const float END_DEMO_FADE_TIME = 1f;

	public static BELRENEXAction OnPostSceneLoaded;

	public string CurrentScene
	{
		get { return SceneManager.GetActiveScene().name; }
	}

	public string StartScene
	{
		get { return START_SCENE; }
	}

	/// <summary>
	/// isLoad tells the story screen to restore the loaded player's saved story instead of starting
	/// chapter 1.
	/// </summary>
	public void VNSceneScreen(bool isLoad = false)
	{
		GameUtility.GetGamePlayer().isLoadGame = isLoad;
		LoadScene(VN_SCENE);
	}

	/// <summary>
	/// With fade the screen goes black before the end screen opens.
	/// </summary>
	public void EndDemoSceneScreen(bool fade = false)
	{
		if (fade)
		{
			Service.Get<PopupService>().FadeIn(END_DEMO_FADE_TIME, delegate { LoadScene(END_DEMO_SCENE); });
		}
		else
		{
			LoadScene(END_DEMO_SCENE);
		}
	}

	public void EnterMainScreen()
	{
		Restart();
	}

	/// <summary>
	/// Starts the game over from sceneName (the start screen when empty): SceneStarter runs its
	/// first-start set-up again, which loads the default player and shows the menu buttons; the
	/// story's looping sound stops.
	/// </summary>
	public void Restart(string sceneName = "")
	{
		SceneStarter.ServicesLoaded = false;
		Service.Get<SoundService>().stopLoopingSound();
		LoadScene(string.IsNullOrEmpty(sceneName) ? START_SCENE : sceneName);
	}

	private void LoadScene(string sceneName)
	{
		GameStatus.LoadingScene = true;
		Service.Get<PopupService>().CloseAllPopups();
		SceneManager.LoadScene(sceneName);
		StartCoroutine(PostSceneLoaded(sceneName));
	}

	private IEnumerator PostSceneLoaded(string sceneName)
	{
		yield return null;
		GameStatus.LoadingScene = false;
		OnPostSceneLoaded.InvokeEvent(sceneName);
	}
}
