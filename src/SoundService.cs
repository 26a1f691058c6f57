using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObriTro;
using UnityExtensions;

/// <summary>
/// One BGM track, one looping sound and any number of one-shots, played on AudioSources of the
/// service host. Clips come from SoundAssetService (Resources "Sounds/name"). BGM follows the music
/// volume; the loop and one-shots follow the sound-effect volume.
/// </summary>
public class SoundService : CSingleton
{
	private AudioSource m_bgmSource;
	private AudioSource m_loopSource;
	private List<AudioSource> m_oneShotSources = new List<AudioSource>();

	private string m_bgmName;
	private string m_loopName;
	private float m_bgmVolume = 1f;
	private float m_loopVolume = 1f;

	private float m_musicVolume = 1f;
	private float m_sfxVolume = 1f;

	void Awake()
	{
		m_bgmSource = gameObject.AddComponent<AudioSource>();
		m_bgmSource.loop = true;
		m_loopSource = gameObject.AddComponent<AudioSource>();
		m_loopSource.loop = true;
		LoadSoundSettings();
	}

	public void LoadSoundSettings()
	{
		OnMusicVolumeChanged(PlayerPrefs.GetFloat("BGMVolume", 1f));
		OnSFXVolumeChanged(PlayerPrefs.GetFloat("SoundVolume", 1f));
	}

	public void OnMusicVolumeChanged(float volume)
	{
		m_musicVolume = volume;
		m_bgmSource.volume = m_bgmVolume * m_musicVolume;
	}

	public void OnSFXVolumeChanged(float volume)
	{
		m_sfxVolume = volume;
		m_loopSource.volume = m_loopVolume * m_sfxVolume;
	}

	public void playBGM(string name, float volume = 1f, float pitch = 1f, int priority = 128)
	{
		m_bgmVolume = volume;
		PlayLooped(m_bgmSource, ref m_bgmName, name, m_bgmVolume * m_musicVolume, pitch, priority);
	}

	public void stopBGM()
	{
		m_bgmSource.Stop();
		m_bgmName = null;
	}

	public bool isBGMPlaying(string name)
	{
		return m_bgmName == name && m_bgmSource.isPlaying;
	}

	public void playLoopingSound(string name, float volume = 1f, float pitch = 1f, int priority = 128)
	{
		m_loopVolume = volume;
		PlayLooped(m_loopSource, ref m_loopName, name, m_loopVolume * m_sfxVolume, pitch, priority);
	}

	public void stopLoopingSound()
	{
		m_loopSource.Stop();
		m_loopName = null;
	}

	public bool isLoopingSoundPlaying(string name)
	{
		return m_loopName == name && m_loopSource.isPlaying;
	}

	/// <summary>
	/// The track already playing under this name keeps playing; only its volume and pitch change.
	/// </summary>
	private void PlayLooped(AudioSource source, ref string playing, string name, float volume, float pitch, int priority)
	{
		if (playing == name && source.isPlaying)
		{
			Setup(source, source.clip, volume, pitch, priority);
			return;
		}
		AudioClip clip = GetClip(name);
		if (clip == null)
		{
			return;
		}
		Setup(source, clip, volume, pitch, priority);
		source.Play();
		playing = name;
	}

	/// <summary>
	/// The callback runs when the clip has played through, and never before the next frame, so a
	/// caller can still change its own state after this returns. A missing clip calls back at once.
	/// </summary>
	public void PlayOneShot(string name, BELRENEXAction callback = null, float volume = 1f, float pitch = 1f, int priority = 128)
	{
		float length = 0f;
		AudioClip clip = GetClip(name);
		if (clip != null)
		{
			AudioSource source = m_oneShotSources.Find(s => !s.isPlaying);
			if (source == null)
			{
				source = gameObject.AddComponent<AudioSource>();
				m_oneShotSources.Add(source);
			}
			Setup(source, clip, volume * m_sfxVolume, pitch, priority);
			source.Play();
			length = clip.length / Mathf.Abs(pitch);
		}
		if (callback != null)
		{
			StartCoroutine(CallbackAfter(length, callback));
		}
	}

	private IEnumerator CallbackAfter(float seconds, BELRENEXAction callback)
	{
		yield return seconds > 0f ? new WaitForSeconds(seconds) : null;
		callback.InvokeEvent();
	}

	private AudioClip GetClip(string name)
	{
		AudioClip clip = Service.Get<SoundAssetService>().getUISound(name);
		if (clip == null)
		{
			D.Warn("Sound not found: " + name);
		}
		return clip;
	}

	private void Setup(AudioSource source, AudioClip clip, float volume, float pitch, int priority)
	{
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.priority = priority;
	}
}
