/*
 * Wires the in-game side bar buttons (resume, save, load, backlog, options, quit) to popups opened
 * through the popup service, playing a click sound for each. Start attaches the listeners. Escape
 * or a right click closes every popup and clears VNManager's side bar flag. Resume closes only the
 * topmost popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class VNSideBarScript : MonoBehaviour
{
	[SerializeField]
	private GameObject m_resumeButton;

	[SerializeField]
	private GameObject m_saveButton;

	[SerializeField]
	private GameObject m_loadButton;

	[SerializeField]
	private GameObject m_backlogButton;

	[SerializeField]
	private GameObject m_optionsButton;

	[SerializeField]
	private GameObject m_quitButton;

	private GameObject m_cacheSaveLoadCanvas;

	private void Start()
	{
		// The listeners are added in Start, so the buttons do nothing before this component
		// starts.
		this.m_resumeButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			this.Resume();
		});
		this.m_saveButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			this.SaveGamePanel();
		});
		this.m_loadButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			this.LoadGamePanel();
		});
		this.m_backlogButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			this.BacklogPanel();
		});
		this.m_optionsButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			this.OptionsPanel();
		});
		this.m_quitButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			this.QuitPanel();
		});
	}

	private void Update()
	{
		// Unlike other panels, this path does not check that VNManager.Instance exists.
		if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) || UnityEngine.Input.GetMouseButtonDown(1))
		{
			VNManager.Instance.m_isSideBarOn = false;
			Service.Get<PopupService>().CloseAllPopups();
		}
	}

	private void Resume()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		VNManager.Instance.m_isSideBarOn = false;
		// Closing only the top popup means the side bar itself should be topmost whenever Resume
		// can be clicked.
		Service.Get<PopupService>().CloseTopestPopup();
	}

	private void SaveGamePanel()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		// In save mode the save/load canvas gets VNManager's SaveGamePrintScreen as its save
		// callback, and the returned canvas is kept in m_cacheSaveLoadCanvas.
		this.m_cacheSaveLoadCanvas = Service.Get<PopupService>().ShowSaveLoadCanvas(false, new BELRENEXAction(VNManager.Instance.SaveGamePrintScreen));
	}

	private void LoadGamePanel()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		// Load mode needs no save callback, so null is passed.
		Service.Get<PopupService>().ShowSaveLoadCanvas(true, null);
	}

	private void BacklogPanel()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		Service.Get<PopupService>().ShowBackLogCanvas();
	}

	private void OptionsPanel()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		Service.Get<PopupService>().ShowOptionsCanvas();
	}

	private void QuitPanel()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		string msg = "Return to main menu? You will lose all unsaved progress.";
		// The confirmation gets no owner and slot 0, because returning to the menu is not tied to
		// a save slot.
		Service.Get<PopupService>().ShowConfirmationCanvas(SaveCachedPopup.SAVE_TO_MENU, msg, null, 0);
	}
}
