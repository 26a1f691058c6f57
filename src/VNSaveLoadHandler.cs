/*
 * Drives the save/load popup, showing a fixed row of 8 slot buttons across 10 pages, which gives
 * 80 slot ids. Init sets the mode, builds the buttons once, and shows page 1. Paging
 * re-initialises the same buttons with new slot ids instead of creating new ones. A clicked slot
 * loads in load mode. In save mode it either saves or, if the slot already holds a save, asks for
 * confirmation first. A save stores the date and title in PlayerPrefs, and onSaveCompleted redraws
 * the matching button afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class VNSaveLoadHandler : MonoBehaviour
{
	private const int slotPerPage = 8;

	private const int pageAmount = 10;

	[SerializeField]
	private GameObject m_closeButton;

	[SerializeField]
	private GameObject m_saveLoadButtonTemplate;

	[SerializeField]
	private GameObject m_scrollContentPanel;

	[SerializeField]
	private GameObject[] m_pageButton;

	[SerializeField]
	private GameObject m_titleLoad;

	[SerializeField]
	private GameObject m_titleSave;

	[SerializeField]
	private GameObject m_previousButton;

	[SerializeField]
	private GameObject m_nextButton;

	private BELRENEXAction m_onSaveGame;

	/// <summary>
	/// True in load mode and false in save mode. It picks the title and what a slot click does.
	/// </summary>
	private bool m_isLoad;

	private List<SaveLoadButton> m_buttonList;

	/// <summary>
	/// Starts at 0, so the first InitSaveLoadPanelData(1) call always passes the same-page check.
	/// </summary>
	private int currentpage;

	public void Init(bool isLoad, BELRENEXAction saveGameCallback = null)
	{
		this.m_onSaveGame = saveGameCallback;
		this.m_isLoad = isLoad;
		this.TitleOn();
		this.m_buttonList = new List<SaveLoadButton>();
		// The template is hidden so only its clones appear as slots.
		this.m_saveLoadButtonTemplate.SetActive(false);
		this.PopulateSaveLoadPanel();
		this.InitSaveLoadPanelData(1);
	}

	private void Update()
	{
	}

	private void TitleOn()
	{
		if (this.m_isLoad)
		{
			this.m_titleLoad.SetActive(true);
			this.m_titleSave.SetActive(false);
		}
		else
		{
			this.m_titleLoad.SetActive(false);
			this.m_titleSave.SetActive(true);
		}
	}

	private void PopulateSaveLoadPanel()
	{
		for (int i = 0; i < slotPerPage; i++)
		{
			GameObject slotButton = UnityEngine.Object.Instantiate<GameObject>(this.m_saveLoadButtonTemplate);
			slotButton.SetActive(true);
			// Passing false keeps the clone's local layout values instead of preserving its world
			// position under the new parent.
			slotButton.transform.SetParent(this.m_scrollContentPanel.transform, false);
			slotButton.transform.localScale = Vector3.one;
			this.m_buttonList.Add(slotButton.GetComponent<SaveLoadButton>());
		}
	}

	/// <summary>
	/// pageNo is 1-based and m_pageButton must hold at least pageAmount entries. Asking for the
	/// page already shown does nothing.
	/// </summary>
	public void InitSaveLoadPanelData(int pageNo)
	{
		if (pageNo != this.currentpage)
		{
			this.currentpage = pageNo;
			for (int i = 0; i < pageAmount; i++)
			{
				this.m_pageButton[i].GetComponent<PageButtonHandler>().ButtonColorOff();
			}
			this.m_pageButton[pageNo - 1].GetComponent<PageButtonHandler>().ButtonColorOn();
			// Slots run sequentially across pages. For example, page 3 with 8 buttons covers ids
			// 16 to 23.
			int firstSlotId = (pageNo - 1) * this.m_buttonList.Count;
			for (int j = 0; j < this.m_buttonList.Count; j++)
			{
				this.m_buttonList[j].Init(j + firstSlotId, new BELRENEXAction(this.ButtonClicked), this.m_isLoad);
			}
            // Both arrows are first reset to full opacity, then the arrow at an end is dimmed to
            // 0.4. Page 1 dims Previous and page 10 dims Next.
            Color previousColor = this.m_previousButton.GetComponent<Image>().color;
			if (previousColor.a != 1f)
			{
				previousColor.a = 1f;
				this.m_previousButton.GetComponent<Image>().color = previousColor;
			}
            Color nextColor = this.m_nextButton.GetComponent<Image>().color;
			if (nextColor.a != 1f)
			{
				nextColor.a = 1f;
				this.m_nextButton.GetComponent<Image>().color = nextColor;
			}
			if (pageNo == 1)
			{
				previousColor.a = 0.4f;
				this.m_previousButton.GetComponent<Image>().color = previousColor;
			}
			if (pageNo == pageAmount)
			{
				nextColor.a = 0.4f;
				this.m_nextButton.GetComponent<Image>().color = nextColor;
			}
		}
	}

	public void NextButton()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		// At the last page the click sound still plays, but the page does not change.
		if (this.currentpage < pageAmount)
		{
			int pageNo = this.currentpage + 1;
			this.InitSaveLoadPanelData(pageNo);
		}
	}

	public void PreviousButton()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		if (this.currentpage > 1)
		{
			int pageNo = this.currentpage - 1;
			this.InitSaveLoadPanelData(pageNo);
		}
	}

	public void ButtonClicked(object[] param)
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		// The slot id arrives boxed as the first parameter element.
		int slotId = (int)param[0];
		if (this.m_isLoad)
		{
			this.LoadGame(slotId);
		}
		else if (PlayerPrefs.HasKey("saveFileDate_" + slotId))
		{
			string message = "Are you sure you want to overwrite this save file?";
			// The popup receives this handler and the slot id so that a confirmed overwrite can
			// save into that slot.
			Service.Get<PopupService>().ShowConfirmationCanvas(SaveCachedPopup.SAVE_OVERWRITE, message, this, slotId);
		}
		else
		{
			this.SaveGame(slotId);
		}
	}

	public void CloseAllPanels()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		Service.Get<PopupService>().CloseAllPopups();
		if (VNManager.Instance != null)
		{
			VNManager.Instance.m_isSideBarOn = false;
		}
		if (SceneStarter.Instance != null)
		{
			SceneStarter.Instance.EnableButtons();
		}
	}

	public void LoadGame(int id)
	{
		string gameStatePath = LocalPath.GameStatePath;
		// Loads only when the state file for this slot exists; otherwise it logs an error and the
		// popup stays open.
		if (ObriTroUtilities.CheckForExists(gameStatePath, ObriTroUtilities.GameStateFileName() + id))
		{
			// Transitions are blocked before the load starts and before the VN scene is requested
			// with the loaded-game flag set.
			Service.Get<PopupService>().ForceTransitionBlocking(true);
			GameLoader.Instance.LoadGame(id);
			GameUtility.GetGamePlayer().isLoadGame = true;
			Service.Get<SceneService>().VNSceneScreen(true);
		}
		else
		{
			UnityEngine.Debug.LogError("ERROR Trying to load non existing slot:" + id);
		}
	}

	public void SaveGame(int id)
	{
		GameUtility.GetGameStateManager().saveData(id);
		// The save time is stored as whole seconds since the Unix epoch, truncated to int.
		System.TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
		int saveDate = (int)timeSpan.TotalSeconds;
		// The callback runs after the state is saved and before the date and title are written to
		// PlayerPrefs.
		this.m_onSaveGame.Invoke(new object[]
		{
			id
		});
		PlayerPrefs.SetInt("saveFileDate_" + id, saveDate);
		PlayerPrefs.SetString("saveFileTitle_" + id, GameUtility.GetGamePlayer().getStageTitle());
	}

	public void onSaveCompleted(int slot)
	{
		// Slot ids are unique on a page, so at most one button matches. A slot on another page is
		// not refreshed.
		foreach (SaveLoadButton button in this.m_buttonList)
		{
			if (button.ID == slot)
			{
				button.UpdateLooks();
			}
		}
	}
}
