using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LayoutKit;

/// <summary>
/// The start, story and end-demo scenes, and the story's prefabs: the question, splash and chapter-title
/// layers, the characters and the backgrounds the chapters use.
/// </summary>
public static partial class GameLayouts
{
	static readonly Color s_clear = new Color(0f, 0f, 0f, 0f);

	static partial void RegisterScenes()
	{
		SceneManager.Register(SceneService.START_SCENE, BuildStartScene);
		SceneManager.Register(SceneService.VN_SCENE, BuildVNScene);
		SceneManager.Register(SceneService.END_DEMO_SCENE, BuildEndDemoScene);
	}

	static partial void RegisterStoryPrefabs()
	{
		Resources.Register("UILayers/QuestionCanvas", BuildQuestionCanvas);
		Resources.Register("UILayers/SplashScreenCanvas", BuildSplashScreenCanvas);
		Resources.Register("UILayers/TitleTransitionCanvas", BuildTitleTransitionCanvas);
		foreach (string name in new[] { "Isabella", "Rose", "Rebecca", "Ashton" })
		{
			string character = name;
			Resources.Register("CharacterPrefab/" + character, () => BuildCharacter(character));
		}
		Resources.Register("BackgroundPrefab/Mansion", BuildMansion);
		Resources.Register("BackgroundPrefab/Hallway", () => { GameObject bg = Sprite(null, "Hallway", "Backgrounds/Hallway"); bg.AddComponent<VNBackgroundControl>(); return bg; });
		Resources.Register("BackgroundPrefab/Attic", BuildAttic);
		Resources.Register("BackgroundPrefab/Ghost", BuildGhost);
	}

	static void BuildStartScene()
	{
		GameObject mainMenu = new GameObject("MainMenuBG");
		SkeletonAnimation mainSkeleton = Skeleton(mainMenu, "MainMenu", "Idle");
		GameObject chandelier = new GameObject("Chandelier");
		SkeletonAnimation chandelierSkeleton = Skeleton(chandelier, "Chandelier", null);
		mainMenu.AddComponent<MainMenuHandler>().Set("m_chandelierBG", chandelier);

		GameObject birds = new GameObject("Birds");
		Skeleton(birds, "Birds", "Fly");
		TweenMove birdsMove = birds.AddComponent<TweenMove>();
		BirdsScript birdsScript = birds.AddComponent<BirdsScript>();
		birdsScript.m_toPos = 12f;
		birdsScript.m_birdSpeed = 0.1f;
		birdsScript.m_alphaValue = 0.6f;
		birdsMove.finishEvent.AddListener(birdsScript.RepositionBirds);

		GameObject clouds = new GameObject("Clouds");
		GameObject cloud = Sprite(clouds.transform, "Cloud", null);
		cloud.SetActive(false);
		CloudsHandler cloudsHandler = clouds.AddComponent<CloudsHandler>().Set("m_cloudObject", cloud);
		cloudsHandler.m_cloudSprites = new[] { Resources.Load<Sprite>("UI/Cloud1"), Resources.Load<Sprite>("UI/Cloud2") };
		cloudsHandler.m_numofClouds = 3;
		cloudsHandler.m_minYpos = 2f;
		cloudsHandler.m_maxYpos = 4f;
		cloudsHandler.m_toPos = -10f;
		cloudsHandler.m_createPos = 10f;
		cloudsHandler.m_gapBetweenClouds = 6f;
		cloudsHandler.m_cloudSpeed = 0.5f;

		SceneStarter starter = new GameObject("SceneStarter").AddComponent<SceneStarter>();
		Transform menu = Canvas("MenuCanvas", 1).transform;
		Button start = Button(menu, "StartButton", starter.StartGame, "Start");
		Button load = Button(menu, "LoadButton", starter.LoadGameScreen, "Load");
		Button options = Button(menu, "OptionsButton", starter.OptionsScreen, "Options");
		Button gallery = Button(menu, "GalleryButton", null, "Gallery");
		Button credits = Button(menu, "CreditsButton", starter.CreditsScreen, "Credits");
		Button exit = Button(menu, "ExitButton", starter.Exit, "Exit");
		// Each button's image is its hover highlight, hidden until the pointer enters.
		foreach (Button b in new[] { start, load, options, gallery, credits, exit })
		{
			b.image.color = new Color(1f, 1f, 1f, 0f);
			b.gameObject.AddComponent<OnMouseFunctions>();
		}
		// Shown by SceneStarter once the game data is loaded.
		start.gameObject.SetActive(false);
		load.gameObject.SetActive(false);
		options.gameObject.SetActive(false);
		starter.Set("m_startButton", start).Set("m_loadButton", load).Set("m_optionsButton", options)
			.Set("m_galleryButton", gallery).Set("m_creditsButton", credits).Set("m_exitButton", exit)
			.Set("m_mainMenuBG", mainMenu).Set("m_skeletonAnimation", mainSkeleton).Set("m_chandelierAnimation", chandelierSkeleton);
	}

	static void BuildVNScene()
	{
		CameraShake shake = new GameObject("Main Camera").AddComponent<CameraShake>();
		VNManager manager = new GameObject("VNManager").AddComponent<VNManager>();
		VNUIManager ui = new GameObject("VNUIManager").AddComponent<VNUIManager>();

		GameObject story = Canvas("StoryCanvas", 1);
		FullScreen(Button(story.transform, "ClickArea", manager.NextCommandReceived).gameObject).GetComponent<Image>().color = s_clear;
		GameObject textBox = Node("TextBox", story.transform);
		Image(textBox.transform, "Frame", "UI/TextBox");
		Image portrait = Image(textBox.transform, "Portrait");
		portrait.color = s_clear;
		Text text = Text(textBox.transform, "Text");
		Text measure = Text(textBox.transform, "MeasureText");
		// 700 wide fits 100 characters of the default font size before a sentence wraps.
		text.rectTransform.sizeDelta = measure.rectTransform.sizeDelta = new Vector2(700f, 150f);
		measure.color = s_clear;

		GameObject buttons = Canvas("ButtonCanvas", 2);
		Button auto = Button(buttons.transform, "AutoButton", manager.AutoMode, "Auto");
		Button skip = Button(buttons.transform, "SkipButton", manager.SkipMode, "Skip");
		Button(buttons.transform, "BacklogButton", ui.Backlog, "Log");
		Button(buttons.transform, "MenuButton", manager.MenuSideBar, "Menu");
		GameObject autoOn = Image(auto.transform, "AutoHighlight", "UI/Highlight").gameObject;
		GameObject skipOn = Image(skip.transform, "SkipHighlight", "UI/Highlight").gameObject;
		autoOn.SetActive(false);
		skipOn.SetActive(false);

		manager.Set("m_uiManager", ui).Set("m_AutoButtonHighlight", autoOn).Set("m_SkipButtonHighlight", skipOn).Set("m_cameraShakeScript", shake);
		ui.Set("m_VNNameTag", Text(textBox.transform, "NameTag")).Set("m_VNTextBox", text).Set("m_VNTextBoxTemporary", measure)
			.Set("m_VNPortrait", portrait).Set("m_VNWholeTextBox", textBox).Set("m_VNButtonCanvas", buttons);
	}

	static void BuildEndDemoScene()
	{
		GameObject root = Canvas("EndDemoCanvas", 1);
		EndDemo endDemo = root.AddComponent<EndDemo>();
		Text(root.transform, "Message", "Thank you for playing the demo!");
		Button(root.transform, "EndDemoButton", endDemo.EndDemoClicked, "Back to title");
	}

	static GameObject BuildSplashScreenCanvas()
	{
		GameObject root = Canvas("SplashScreenCanvas", 0);
		Image(root.transform, "Splash", "UI/Splash", true);
		return root;
	}

	/// <summary>
	/// Child 2 is the choice template QuestionTrial copies and then hides; the full-screen background keeps
	/// the story's click area from being reached while a question is open.
	/// </summary>
	static GameObject BuildQuestionCanvas()
	{
		GameObject root = Canvas("QuestionCanvas", 20);
		QuestionTrial trial = root.AddComponent<QuestionTrial>();
		FullScreen(Button(root.transform, "Background", trial.BackgroundClick).gameObject).GetComponent<Image>().color = s_clear;
		GameObject choices = Node("Choices", root.transform);
		Button choice = Button(root.transform, "Choice", null, "Choice");
		choice.onClick.AddListener(choice.gameObject.AddComponent<QuestionButton>().OnClick);
		((RectTransform)choice.transform).sizeDelta = new Vector2(400f, 40f);
		trial.Set("m_questionChoices", choice.gameObject).Set("m_buttonsParent", choices);
		return root;
	}

	static GameObject BuildTitleTransitionCanvas()
	{
		GameObject root = Canvas("TitleTransitionCanvas", 0);
		root.AddComponent<CanvasGroup>();
		Image(root.transform, "Background", null, true).color = new Color(0f, 0f, 0f, 1f);
		VNTitleTransitionScreen screen = root.AddComponent<VNTitleTransitionScreen>()
			.Set("m_text", Text(root.transform, "Title")).Set("m_waitTimeTillFade", 1.5f);
		TweenFade fade = root.AddComponent<TweenFade>();
		fade.fadeTime = 1f;
		fade.finishEvent.AddListener(screen.OnFadeComplete);
		fade.enabled = false;
		return root;
	}

	static GameObject BuildCharacter(string name)
	{
		GameObject root = new GameObject(name);
		root.AddComponent<VNCharacterControl>().Set("m_skeletonAnimation", Skeleton(root, name, "Idle"));
		root.AddComponent<TweenMove>();
		root.AddComponent<TweenScale>();
		// VNCharacterControl starts the fade in when it places the character.
		root.AddComponent<TweenFade>().enabled = false;
		return root;
	}

	static GameObject BuildMansion()
	{
		GameObject root = Sprite(null, "Mansion", "Backgrounds/Mansion");
		GameObject rain = new GameObject("Rain");
		rain.transform.SetParent(root.transform, false);
		rain.AddComponent<ParticleSystem>();
		root.AddComponent<VNBGMansionScript>().Set("mainLight", Light(root.transform, "MainLight", "MansionLight"))
			.Set("ghostLight", Light(root.transform, "GhostLight", "GhostLight"))
			.Set("m_rainParticle", rain);
		return root;
	}

	static CurveTweenAlpha Light(Transform parent, string name, string sprite)
	{
		GameObject light = Sprite(parent, name, "Backgrounds/" + sprite);
		light.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		CurveTweenAlpha tween = light.AddComponent<CurveTweenAlpha>()
			.Set("m_curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f))).Set("m_duration", 1.5f);
		tween.enabled = false;
		return tween;
	}

	static GameObject BuildAttic()
	{
		GameObject root = Sprite(null, "Attic", "Backgrounds/Attic");
		GameObject ghost = Sprite(root.transform, "Ghost", "Backgrounds/AtticGhost");
		ghost.AddComponent<TweenMove>();
		ghost.AddComponent<TweenScale>();
		ghost.AddComponent<GhostLimpingHandler>();
		ghost.SetActive(false);
		GameObject steady = Sprite(root.transform, "GhostSteady", "Backgrounds/AtticGhostSteady");
		steady.SetActive(false);
		root.AddComponent<VNBGAtticScript>().Set("m_ghost", ghost).Set("m_ghostSteady", steady);
		return root;
	}

	static GameObject BuildGhost()
	{
		GameObject root = Sprite(null, "Ghost", "Backgrounds/Ghost");
		GameObject face = new GameObject("Face");
		face.transform.SetParent(root.transform, false);
		root.AddComponent<GhostAction>().Set("m_ghostAnimation", Skeleton(face, "Ghost", "Idle"));
		return root;
	}

	static GameObject Sprite(Transform parent, string name, string sprite)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.AddComponent<SpriteRenderer>().sprite = sprite != null ? Resources.Load<Sprite>(sprite) : null;
		return go;
	}

	static SkeletonAnimation Skeleton(GameObject go, string data, string animation)
	{
		SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation>();
		skeleton.skeletonJson = Resources.Load<TextAsset>("Spine/" + data);
		if (animation != null)
			skeleton.AnimationName = animation;
		return skeleton;
	}
}
