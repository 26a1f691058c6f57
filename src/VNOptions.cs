/*
 * Holds the options panel's settings UI (text speed, music and effects volume, fullscreen or
 * windowed) and keeps it in step with PlayerPrefs and the sound service. Start loads the stored
 * values into the sliders and hooks the volume sliders so the sound service hears each change
 * live, before anything is saved. SaveSettings is the only method that writes PlayerPrefs. Close
 * and Escape push the stored volumes back to the sound service, which undoes any preview that was
 * not saved.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class VNOptions : MonoBehaviour
{
	[SerializeField]
	private Slider m_textSpdSlider;

	[SerializeField]
	private Slider m_BGMSoundSlider;

	[SerializeField]
	private Slider m_soundFXSlider;

	[SerializeField]
	private Toggle m_fullScreenDisplay;

	[SerializeField]
	private Toggle m_windowScreenDisplay;

	private void Start()
	{
		// PlayerPrefs.GetFloat returns 0 for a missing key, so on a first run the sliders start at
		// zero.
		this.m_textSpdSlider.value = PlayerPrefs.GetFloat("TextSpeed");
		this.m_BGMSoundSlider.value = PlayerPrefs.GetFloat("BGMVolume");
		// The listener reads the slider rather than its argument and only previews the volume;
		// nothing is stored until SaveSettings.
		this.m_BGMSoundSlider.onValueChanged.AddListener(delegate(float a)
		{
			Service.Get<SoundService>().OnMusicVolumeChanged(this.m_BGMSoundSlider.value);
		});
		this.m_soundFXSlider.value = PlayerPrefs.GetFloat("SoundVolume");
		this.m_soundFXSlider.onValueChanged.AddListener(delegate(float a)
		{
			Service.Get<SoundService>().OnSFXVolumeChanged(this.m_soundFXSlider.value);
		});
		// Only one toggle is switched on here, matching the current display mode.
		if (Screen.fullScreen)
		{
			this.m_fullScreenDisplay.isOn = true;
		}
		else
		{
			this.m_windowScreenDisplay.isOn = true;
		}
	}

	private void Update()
	{
		// Escape re-applies the saved volumes to drop any unsaved slider preview. Unlike Close, it
		// does not close popups or clear the side bar flag.
		if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
		{
			Service.Get<SoundService>().OnMusicVolumeChanged(PlayerPrefs.GetFloat("BGMVolume"));
			Service.Get<SoundService>().OnSFXVolumeChanged(PlayerPrefs.GetFloat("SoundVolume"));
		}
	}

	public void Close()
	{
		Service.Get<SoundService>().OnMusicVolumeChanged(PlayerPrefs.GetFloat("BGMVolume"));
		Service.Get<SoundService>().OnSFXVolumeChanged(PlayerPrefs.GetFloat("SoundVolume"));
		// VNManager.Instance can be null when the panel is opened outside the visual novel scene,
		// so the flag is cleared only when a manager exists.
		if (VNManager.Instance != null)
		{
			VNManager.Instance.m_isSideBarOn = false;
		}
		Service.Get<PopupService>().CloseAllPopups();
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
	}

	/// <summary>
	/// Only moves the controls to their defaults, which also fires the volume preview listeners.
	/// Nothing is stored until SaveSettings runs.
	/// </summary>
	public void SetDefault()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		float defaultTextSpeed = 0.9f;
		float defaultBGMVolume = 0.75f;
		float defaultSoundVolume = 0.75f;
		this.m_textSpdSlider.value = defaultTextSpeed;
		this.m_BGMSoundSlider.value = defaultBGMVolume;
		this.m_soundFXSlider.value = defaultSoundVolume;
		this.m_windowScreenDisplay.isOn = true;
	}

	public void SaveSettings()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 1f, 1f, 128);
		// Mathf.Lerp clamps its factor to 0..1, so a higher slider gives a shorter delay: slider 0
		// gives 1.2, 1 gives 0, and the 0.9 default gives 1.2 - 1.08 = 0.12.
		float textSpeedValue = UnityEngine.Mathf.Lerp(1.2f, 0f, this.m_textSpdSlider.value);
		PlayerPrefs.SetFloat("TextSpeed", this.m_textSpdSlider.value);
		PlayerPrefs.SetFloat("TextSpeedValue", textSpeedValue);
		PlayerPrefs.SetFloat("BGMVolume", this.m_BGMSoundSlider.value);
		PlayerPrefs.SetFloat("SoundVolume", this.m_soundFXSlider.value);
		// Screen.fullScreen is assigned only when it differs from the chosen toggle.
		if (this.m_fullScreenDisplay.isOn)
		{
			if (!Screen.fullScreen)
			{
				Screen.fullScreen = true;
			}
		}
		else if (Screen.fullScreen)
		{
			Screen.fullScreen = false;
		}
		PlayerPrefs.Save();
		Service.Get<PopupService>().CloseAllPopups();
		UnityEngine.Debug.Log(VNManager.Instance);
		if (VNManager.Instance != null)
		{
			VNManager.Instance.m_isSideBarOn = false;
		}
	}

	public void ToggleClicked()
	{
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick", null, 0.5f, 1f, 128);
	}
}
