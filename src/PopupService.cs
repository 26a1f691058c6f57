using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObriTro;
using UnityExtensions;

/// <summary>
/// Popups are prefabs under Resources "UILayers/", kept on a stack: each one shown is drawn above
/// the last. The fade overlay, transition blocker and polling indicator are built here, in the
/// current scene, the first time they are needed.
/// </summary>
public class PopupService : CSingleton
{
	private const int BLOCKER_ORDER = 10;
	private const int FADE_ORDER = 30;
	private const int POPUP_ORDER = 40;
	private const int POLLING_ORDER = 1000;
	private const float SPLASH_TIME = 2f;

	private List<GameObject> m_popups = new List<GameObject>();
	private TweenFade m_fade;
	private GameObject m_blocker;
	private GameObject m_polling;

	public void ShowSplashScreenCanvas(SceneStarter starter)
	{
		StartCoroutine(SplashSequence(Push("UILayers/SplashScreenCanvas"), starter));
	}

	private IEnumerator SplashSequence(GameObject splash, SceneStarter starter)
	{
		yield return new WaitForSeconds(SPLASH_TIME);
		if (splash != null)
		{
			m_popups.Remove(splash);
			Destroy(splash);
		}
		if (starter != null)
		{
			starter.m_onSplashDone = true;
		}
	}

	public GameObject ShowSaveLoadCanvas(bool isLoad, BELRENEXAction saveGameCallback = null)
	{
		GameObject popup = Push("UILayers/SaveLoadCanvas");
		popup.GetComponent<VNSaveLoadHandler>().Init(isLoad, saveGameCallback);
		return popup;
	}

	public void ShowOptionsCanvas()
	{
		Push("UILayers/OptionsCanvas");
	}

	public void ShowCreditsCanvas()
	{
		Push("UILayers/CreditsCanvas");
	}

	public void ShowSideBarCanvas()
	{
		Push("UILayers/SideBarCanvas");
	}

	public void ShowBackLogCanvas()
	{
		Push("UILayers/BacklogCanvas");
	}

	/// <summary>
	/// action is a SaveCachedPopup code or (int)ConfirmationAction; saveScript and id are used by
	/// the save action only.
	/// </summary>
	public void ShowConfirmationCanvas(int action, string message, VNSaveLoadHandler saveScript = null, int id = 0)
	{
		Push("UILayers/ConfirmationCanvas").GetComponent<VNConfirmationScript>().Init(action, message, saveScript, id);
	}

	public void ShowTitleTransitionPopup(string title, BELRENEXAction callback)
	{
		Push("UILayers/TitleTransitionCanvas").GetComponent<VNTitleTransitionScreen>().Init(title, callback);
	}

	public void ShowQuickTimeEvent(string prefabName, string varName, BELRENEXAction callback)
	{
		Push("UILayers/" + prefabName).GetComponent<VNQuicktimeEventControl>().Init(varName, callback);
	}

	public void ShowGameOverCanvas()
	{
		Push("UILayers/GameOverCanvas").GetComponent<VNGameOverScript>().Init();
	}

	public void CloseTopestPopup()
	{
		m_popups.RemoveAll(p => p == null);
		if (m_popups.Count == 0)
		{
			return;
		}
		GameObject popup = m_popups[m_popups.Count - 1];
		m_popups.RemoveAt(m_popups.Count - 1);
		Destroy(popup);
	}

	public void CloseAllPopups()
	{
		foreach (GameObject popup in m_popups)
		{
			if (popup != null)
			{
				Destroy(popup);
			}
		}
		m_popups.Clear();
	}

	/// <summary>
	/// Popups that closed themselves (destroyed) drop off the stack before the new one is counted.
	/// </summary>
	private GameObject Push(string path)
	{
		m_popups.RemoveAll(p => p == null);
		GameObject popup = Instantiate(Resources.Load(path)) as GameObject;
		popup.GetComponent<Canvas>().sortingOrder = POPUP_ORDER + m_popups.Count;
		m_popups.Add(popup);
		return popup;
	}

	/// <summary>
	/// The full-screen black overlay; it starts clear and lets clicks through.
	/// </summary>
	public TweenFade FadeComponent
	{
		get
		{
			if (m_fade == null)
			{
				GameObject overlay = CreateLayer("FadeOverlay", FADE_ORDER, new Color(0f, 0f, 0f, 0f), false);
				overlay.SetActive(false);
				m_fade = overlay.AddComponent<TweenFade>();
				m_fade.finishEvent = new UnityEngine.Events.UnityEvent();
				m_fade.enabled = false;
				overlay.SetActive(true);
			}
			return m_fade;
		}
	}

	/// <summary>
	/// Turns the screen black over time seconds, then calls back.
	/// </summary>
	public void FadeIn(float time, BELRENEXAction callback)
	{
		StartCoroutine(FadeSequence(FadeComponent.FadeInCoroutine(time), callback));
	}

	/// <summary>
	/// Clears the black overlay over time seconds, then calls back.
	/// </summary>
	public void FadeOut(float time, BELRENEXAction callback)
	{
		StartCoroutine(FadeSequence(FadeComponent.FadeOutCoroutine(time), callback));
	}

	private IEnumerator FadeSequence(IEnumerator fade, BELRENEXAction callback)
	{
		yield return this.StartTask(fade).UntilDone;
		callback.InvokeEvent();
	}

	/// <summary>
	/// While on, a clear full-screen layer above the story and below popups catches every click.
	/// </summary>
	public void ForceTransitionBlocking(bool isOn)
	{
		if (m_blocker == null)
		{
			if (!isOn)
			{
				return;
			}
			m_blocker = CreateLayer("TransitionBlocker", BLOCKER_ORDER, new Color(0f, 0f, 0f, 0f), true);
		}
		m_blocker.SetActive(isOn);
	}

	public void ShowPolling()
	{
		if (m_polling == null)
		{
			m_polling = CreateLayer("PollingIndicator", POLLING_ORDER, new Color(0f, 0f, 0f, 0.5f), true);
		}
		m_polling.SetActive(true);
	}

	public void HidePolling()
	{
		if (m_polling != null)
		{
			m_polling.SetActive(false);
		}
	}

	public bool IsPolling
	{
		get { return m_polling != null && m_polling.activeSelf; }
	}

	private GameObject CreateLayer(string name, int sortingOrder, Color color, bool catchClicks)
	{
		GameObject layer = LayoutKit.Canvas(name, sortingOrder);
		Image image = layer.AddComponent<Image>();
		image.color = color;
		image.raycastTarget = catchClicks;
		return layer;
	}
}
