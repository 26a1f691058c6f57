// Part of the stand-in for Unity: audio, legacy Animation, particles, renderers, Canvas and CanvasGroup (state only; nothing is drawn or heard).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public sealed class AudioListener : Behaviour { }

	/// <summary>Plays for the clip's length in game time (for ever when looping); each play, pause and stop is printed.</summary>
	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_clip;
		[SerializeField] float m_volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public int priority = 128;
		double start;
		bool playing, paused;

		public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
		/// <summary>
		/// A clip counts as playing for clip.length of scaled game time whatever the pitch, while
		/// in Unity pitch changes playback speed and Time.timeScale does not affect audio.
		/// </summary>
		public bool isPlaying { get { return playing && !paused && m_clip != null && (loop || Time.now - start < m_clip.length); } }

		static string N(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }
		internal string Describe() { return "clip=" + m_clip.name + " volume=" + N(m_volume) + (loop ? " loop" : " once"); }

		public void Play()
		{
			if (m_clip == null) { playing = false; return; }
			playing = true; paused = false; start = Time.now;
			EngineHost.Print("sound play " + m_clip.name + " volume=" + N(m_volume) + (loop ? " loop" : " once"));
		}
		public void Stop()
		{
			if (isPlaying || paused) EngineHost.Print("sound stop " + m_clip.name);
			playing = paused = false;
		}
		public void Pause()
		{
			if (!isPlaying) return;
			paused = true;
			EngineHost.Print("sound pause " + m_clip.name);
		}
	}

	public enum WrapMode { Loop = 2 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState
	{
		public string name;
		public float time, length, speed = 1f;
		public WrapMode wrapMode;
	}

	/// <summary>Legacy animation, state only: a clip plays for its length divided by its speed (backwards from time when speed is negative).</summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip m_clip;
		public bool playAutomatically = true;
		List<AnimationState> states;
		AnimationState current;
		double startedAt;
		float startTime;

		public AnimationClip clip { get { return m_clip; } }

		List<AnimationState> States
		{
			get
			{
				if (states == null)
					states = new[] { m_clip }.Where(c => c != null).Select(c => new AnimationState { name = c.name, length = c.length, wrapMode = c.wrapMode }).ToList();
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }

		public bool Play() { return m_clip != null && Play(m_clip.name); }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			current = s; startedAt = Time.now; startTime = s.time;
			return true;
		}

		public bool isPlaying
		{
			get
			{
				if (current == null) return false;
				if (current.wrapMode == WrapMode.Loop || (m_clip != null && m_clip.name == current.name && m_clip.wrapMode == WrapMode.Loop)) return true;
				float t = startTime + (float)(Time.now - startedAt) * current.speed;
				return current.speed >= 0 ? t < current.length : t > 0;
			}
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop = true, enableEmission = true;
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public void Play() { isPlaying = true; isPaused = false; }
		public void Pause() { if (isPlaying) isPaused = true; }
		public void Clear() { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public void ClearParticles() { }
	}

	public class Material : Object
	{
		/// <summary>
		/// The value is dropped, unlike Unity, which stores it on the material.
		/// </summary>
		public void SetFloat(string name, float value) { }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		Material m_material;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material material { get { return m_material ?? (m_material = new Material { name = name + " (Instance)" }); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_sprite;
		[SerializeField] Color m_color = Color.white;
		public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
		public Color color { get { return m_color; } set { m_color = value; } }
	}

	/// <summary>The nearest Canvas's sortingOrder decides what is drawn above what.</summary>
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] int m_sortingOrder;
		public int sortingOrder { get { return m_sortingOrder; } set { m_sortingOrder = value; } }
	}

	public sealed class CanvasGroup : Component
	{
		[SerializeField] float m_alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
		public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>Printed as "analytics: NAME {key: value, ...}".</summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			EngineHost.Print("analytics: " + customEventName + " {" + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(kv => kv.Key + ": " + kv.Value)) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
