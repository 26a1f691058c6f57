using UnityEngine;
using UnityEngine.UI;
using static LayoutKit;

/// <summary>
/// The popups PopupService loads from "UILayers/": each root holds a Canvas (PopupService sets its
/// sortingOrder), the popup's script and a full-screen background that keeps clicks off what lies
/// below.
/// </summary>
public static partial class GameLayouts
{
	static partial void RegisterPopups()
	{
		Resources.Register("UILayers/SideBarCanvas", SideBarCanvas);
		Resources.Register("UILayers/SaveLoadCanvas", SaveLoadCanvas);
		Resources.Register("UILayers/OptionsCanvas", OptionsCanvas);
		Resources.Register("UILayers/BacklogCanvas", BacklogCanvas);
		Resources.Register("UILayers/ConfirmationCanvas", ConfirmationCanvas);
		Resources.Register("UILayers/CreditsCanvas", CreditsCanvas);
		Resources.Register("UILayers/GameOverCanvas", GameOverCanvas);
		Resources.Register("UILayers/QuicktimeEventOne", QuicktimeEventOne);
	}

	static GameObject Popup(string name)
	{
		GameObject root = LayoutKit.Canvas(name, 40);
		Image background = root.AddComponent<Image>();
		background.sprite = Resources.Load<Sprite>("Popups/Background");
		background.color = new Color(0f, 0f, 0f, 0.6f);
		return root;
	}

	static GameObject SideBarCanvas()
	{
		GameObject root = Popup("SideBarCanvas");
		Transform panel = Image(root.transform, "Panel", "Popups/Panel").transform;
		root.AddComponent<VNSideBarScript>()
			.Set("m_resumeButton", Button(panel, "Resume", null, "Resume").gameObject)
			.Set("m_saveButton", Button(panel, "Save", null, "Save").gameObject)
			.Set("m_loadButton", Button(panel, "Load", null, "Load").gameObject)
			.Set("m_backlogButton", Button(panel, "Backlog", null, "Backlog").gameObject)
			.Set("m_optionsButton", Button(panel, "Options", null, "Options").gameObject)
			.Set("m_quitButton", Button(panel, "Quit", null, "Quit").gameObject);
		return root;
	}

	static GameObject SaveLoadCanvas()
	{
		GameObject root = Popup("SaveLoadCanvas");
		VNSaveLoadHandler handler = root.AddComponent<VNSaveLoadHandler>();
		Transform t = root.transform;
		handler.Set("m_titleLoad", Text(t, "TitleLoad", "LOAD GAME").gameObject)
			.Set("m_titleSave", Text(t, "TitleSave", "SAVE GAME").gameObject)
			.Set("m_closeButton", Button(t, "Close", handler.CloseAllPanels, "Close").gameObject)
			.Set("m_previousButton", Button(t, "Previous", handler.PreviousButton, "<").gameObject)
			.Set("m_nextButton", Button(t, "Next", handler.NextButton, ">").gameObject)
			.Set("m_scrollContentPanel", Node("Content", t));

		GameObject slot = Node("SaveLoadButton", t);
		slot.AddComponent<Image>().sprite = Resources.Load<Sprite>("Popups/SlotEmpty");
		SaveLoadButton button = slot.AddComponent<SaveLoadButton>();
		slot.AddComponent<Button>().onClick.AddListener(button.OnClick);
		button.Set("m_screenShotImage", Image(slot.transform, "ScreenShot"))
			.Set("m_titleText", Text(slot.transform, "Title"))
			.Set("m_dateText", Text(slot.transform, "Date"))
			.Set("m_noneText", Text(slot.transform, "None", "Empty"))
			.Set("m_emptySlot", Resources.Load<Sprite>("Popups/SlotEmpty"))
			.Set("m_savedSlot", Resources.Load<Sprite>("Popups/SlotSaved"));
		handler.Set("m_saveLoadButtonTemplate", slot);

		Transform pages = Node("Pages", t).transform;
		GameObject[] pageButtons = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			pageButtons[i] = Button(pages, "Page" + (i + 1), null, (i + 1).ToString()).gameObject;
			pageButtons[i].AddComponent<PageButtonHandler>().Set("m_id", i + 1).Set("m_mainScript", root);
		}
		handler.Set("m_pageButton", pageButtons);
		return root;
	}

	static GameObject OptionsCanvas()
	{
		GameObject root = Popup("OptionsCanvas");
		VNOptions options = root.AddComponent<VNOptions>();
		Transform t = Image(root.transform, "Panel", "Popups/Panel").transform;
		ToggleGroup group = t.gameObject.AddComponent<ToggleGroup>();
		options.Set("m_textSpdSlider", Slider(t, "TextSpeed", "Text speed"))
			.Set("m_BGMSoundSlider", Slider(t, "BGMVolume", "Music"))
			.Set("m_soundFXSlider", Slider(t, "SoundVolume", "Sound"))
			.Set("m_fullScreenDisplay", Radio(t, "FullScreen", "Full screen", group, options, true))
			.Set("m_windowScreenDisplay", Radio(t, "Windowed", "Windowed", group, options, false));
		Button(t, "Save", options.SaveSettings, "Save");
		Button(t, "Default", options.SetDefault, "Default");
		Button(t, "Close", options.Close, "Close");
		return root;
	}

	static RadButton Radio(Transform parent, string name, string label, ToggleGroup group, VNOptions options, bool isOn)
	{
		RadButton toggle = Toggle<RadButton>(parent, name, label);
		toggle.group = group;
		toggle.Set("m_IsOn", isOn);
		toggle.onValueChanged.AddListener(on => options.ToggleClicked());
		return toggle;
	}

	static GameObject BacklogCanvas()
	{
		GameObject root = Popup("BacklogCanvas");
		VNBacklogText backlog = root.AddComponent<VNBacklogText>();
		backlog.Set("m_closeButton", Button(root.transform, "Close", backlog.ClosePanel, "Close").gameObject)
			.Set("m_backlogText", Text(root.transform, "BacklogText").gameObject)
			.Set("m_backlogTextPanel", Node("Panel", root.transform));
		return root;
	}

	static GameObject ConfirmationCanvas()
	{
		GameObject root = Popup("ConfirmationCanvas");
		VNConfirmationScript confirmation = root.AddComponent<VNConfirmationScript>();
		Transform t = Image(root.transform, "Panel", "Popups/Panel").transform;
		confirmation.Set("m_questionText", Text(t, "Question").gameObject);
		Button(t, "Yes", confirmation.Yes, "Yes");
		Button(t, "Cancel", confirmation.Cancel, "Cancel");
		return root;
	}

	static GameObject CreditsCanvas()
	{
		GameObject root = Popup("CreditsCanvas");
		VNCreditsCanvas credits = root.AddComponent<VNCreditsCanvas>();
		Text(root.transform, "Title", "CREDITS");
		Text(root.transform, "Names", "Story, art, sound and code by the development team");
		Button(root.transform, "Close", credits.Close, "Close");
		return root;
	}

	static GameObject GameOverCanvas()
	{
		GameObject root = Popup("GameOverCanvas");
		root.AddComponent<CanvasGroup>().alpha = 0f;
		root.AddComponent<TweenFade>().enabled = false;
		Text(root.transform, "Title", "GAME OVER");
		root.AddComponent<VNGameOverScript>()
			.Set("m_continueButton", Button(root.transform, "Continue", null, "Continue").gameObject)
			.Set("m_quitButton", Button(root.transform, "Quit", null, "Quit").gameObject);
		return root;
	}

	/// <summary>
	/// Each Z press adds increaseSpeed / 30 at the engine's 30 frames a second, against a decay of
	/// 0.5 a second: seven quick presses fill the bar within the 5 s limit.
	/// </summary>
	static GameObject QuicktimeEventOne()
	{
		GameObject root = Popup("QuicktimeEventOne");
		QuicktimeEventOne quicktime = root.AddComponent<QuicktimeEventOne>();
		Text(root.transform, "Instruction", "Press Z as fast as you can!");
		Image bar = Image(root.transform, "ProgressBar", "Popups/ProgressBar");
		bar.fillAmount = 0f;
		Transform area = Node("TapArea", root.transform).transform;
		Text tap = Text(area, "TapText", "Z!");
		QuicktimeTapText tapText = tap.gameObject.AddComponent<QuicktimeTapText>();
		TweenFade fade = tap.gameObject.AddComponent<TweenFade>();
		fade.enabled = false;
		fade.finishEvent = new UnityEngine.Events.UnityEvent();
		fade.finishEvent.AddListener(tapText.OnDoneFade);
		TweenMove move = tap.gameObject.AddComponent<TweenMove>();
		move.enabled = false;
		tapText.Set("m_fade", fade).Set("m_move", move);
		quicktime.Set("m_ProgressBarImage", bar)
			.Set("m_ButtonImage", Image(root.transform, "ZButton", "Popups/ZKey"))
			.Set("m_ButtonStates", new[] { Resources.Load<Sprite>("Popups/ZKey"), Resources.Load<Sprite>("Popups/ZKeyPressed") })
			.Set("m_TapTemplate", tapText)
			.Set("m_quicktimeEvent", area.gameObject)
			.Set("m_decaySpeed", 0.5f)
			.Set("m_increaseSpeed", 5f / 30f)
			.Set("m_timeLimit", 5f);
		return root;
	}
}
