/*
 * Tests the sound service's volume handling and one-shot callbacks, and the fade component. Each
 * test runs on a freshly booted engine whose Resources/Sounds folder holds generated silent WAV
 * clips. Boot writes those clips, SilentWav builds their bytes, and Source finds the AudioSource
 * playing a given clip. The Engine collection keeps these tests from running in parallel with
 * others in that collection.
 */
using System.IO;
using System.Linq;
using System.Text;
using ObriTro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class GameServicesTests
{
	/// <summary>
	/// Boots the engine on a fresh folder whose Resources/Sounds holds silent one-second clips.
	/// </summary>
	private static void Boot(params string[] clips)
	{
		// The parent folder of the path BootEngine returns is treated as the project root, so the
		// clips land under its Assets/Resources/Sounds.
		string sounds = Path.Combine(Path.GetDirectoryName(FrameworkTests.BootEngine()), "Assets", "Resources", "Sounds");
		Directory.CreateDirectory(sounds);
		foreach (string clip in clips)
		{
			// 8000 samples at 8000 Hz make each clip one second long.
			File.WriteAllBytes(Path.Combine(sounds, clip + ".wav"), SilentWav(8000));
		}
	}

	/// <summary>
	/// A silent 8 kHz mono clip of samples samples.
	/// </summary>
	internal static byte[] SilentWav(int samples)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write(Encoding.ASCII.GetBytes("RIFF"));
		// RIFF chunk size: the 36 header bytes that follow this field, plus one byte per 8-bit
		// sample.
		w.Write(36 + samples);
		w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
		// fmt chunk: a 16-byte body, PCM format 1, one channel, 8000 samples per second, 8000
		// bytes per second, 1-byte frames and 8 bits per sample.
		w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
		w.Write(Encoding.ASCII.GetBytes("data"));
		w.Write(samples);
		// 8-bit PCM is unsigned, so 128 is the zero level and every sample is silent.
		w.Write(Enumerable.Repeat((byte)128, samples).ToArray());
		return stream.ToArray();
	}

	private static AudioSource Source(SoundService sound, string clip)
	{
		// Single throws unless exactly one AudioSource on the service holds a clip of that name.
		return sound.GetComponents<AudioSource>().Single(s => s.clip != null && s.clip.name == clip);
	}

	[Fact]
	public void SoundVolumesFollowTheSettings()
	{
		Boot("Music", "Rain");
		PlayerPrefs.SetFloat("BGMVolume", 0.5f);
		PlayerPrefs.SetFloat("SoundVolume", 0.25f);
		SoundService sound = Service.Get<SoundService>();

		sound.playBGM("Music", 0.8f);
		sound.playLoopingSound("Rain");
		Assert.True(sound.isBGMPlaying("Music"));
		Assert.True(sound.isLoopingSoundPlaying("Rain"));
		// Music is played at 0.8 with a BGM setting of 0.5, so 0.4 shows the two are multiplied.
		// Rain takes the sound setting of 0.25 directly.
		Assert.Equal(0.4f, Source(sound, "Music").volume, 3);
		Assert.Equal(0.25f, Source(sound, "Rain").volume, 3);

		// Changing a setting rescales sources that are already playing: music becomes 0.8 × 1 =
		// 0.8 and the loop becomes 0.5.
		sound.OnMusicVolumeChanged(1f);
		sound.OnSFXVolumeChanged(0.5f);
		Assert.Equal(0.8f, Source(sound, "Music").volume, 3);
		Assert.Equal(0.5f, Source(sound, "Rain").volume, 3);

		PlayerPrefs.SetFloat("BGMVolume", 0.25f);
		// Reloading applies 0.25 × 0.8 = 0.2 to the music. SoundVolume still holds 0.25 from the
		// start, so the loop drops back to that.
		sound.LoadSoundSettings();
		Assert.Equal(0.2f, Source(sound, "Music").volume, 3);
		Assert.Equal(0.25f, Source(sound, "Rain").volume, 3);
	}

	[Fact]
	public void OneShotCallsBackWhenItEndsOrIsMissing()
	{
		Boot("Click");
		SoundService sound = Service.Get<SoundService>();
		int calls = 0;

		// A clip that is not found still calls back, but only on the next frame, not during the
		// call.
		sound.PlayOneShot("Missing", delegate { calls++; });
		Assert.Equal(0, calls);
		EngineHost.Frame();
		Assert.Equal(1, calls);

		sound.PlayOneShot("Click", delegate { calls++; });
		// Half of the one-second clip has played, so the second call has not come yet.
		EngineHost.Run(0.5f);
		Assert.Equal(1, calls);
		Assert.True(EngineHost.RunUntil(() => calls == 2, 1f));
	}

	[Fact]
	public void FadeInEndsOpaqueAndFadeOutClearOnADisabledInverseFadeToo()
	{
		Boot();
		var go = new GameObject("Fader");
		Image image = go.AddComponent<Image>();
		TweenFade fade = go.AddComponent<TweenFade>();
		fade.finishEvent = new UnityEngine.Events.UnityEvent();
		// After a second of frames the tween has disabled itself, and the fades below run as
		// coroutines while it stays disabled.
		EngineHost.Run(1f);
		Assert.False(fade.enabled);
		fade.isInverse = true;

		// isInverse is set, yet the fade in must still end at alpha 1.
		ObriTro.Task fadeIn = ObriTro.Task.Create(fade.FadeInCoroutine(0.2f));
		Assert.True(EngineHost.RunUntil(() => !fadeIn.Running, 1f));
		Assert.Equal(1f, image.color.a);
		ObriTro.Task fadeOut = ObriTro.Task.Create(fade.FadeOutCoroutine(0.2f));
		Assert.True(EngineHost.RunUntil(() => !fadeOut.Running, 1f));
		Assert.Equal(0f, image.color.a);
	}
}
