// Part of the stand-in for the Spine runtime: SkeletonAnimation (global namespace, where the game's scripts find it) and the Spine.Unity attributes.
using System;
using System.Linq;
using Spine;
using UnityEngine;

/// <summary>
/// Skeleton and AnimationState come from skeletonJson (see SkeletonJson.cs) on first use; track 0 starts with
/// AnimationName. Update advances the state by the frame's time. Instantiate copies the serialized fields only,
/// so a clone starts again from the data's setup.
/// </summary>
public class SkeletonAnimation : MonoBehaviour, IScreenLine
{
	public TextAsset skeletonJson;
	[SerializeField] string _animationName = "";
	public bool loop = true;
	public float timeScale = 1f;
	Spine.AnimationState m_state;
	Skeleton m_skeleton;

	void Initialize()
	{
		if (m_skeleton != null) return;
		SkeletonData data = skeletonJson != null ? SkeletonJson.Read(skeletonJson.text) : new SkeletonData();
		m_skeleton = new Skeleton(data);
		m_state = new Spine.AnimationState(data);
		if (!string.IsNullOrEmpty(_animationName)) m_state.SetAnimation(0, _animationName, loop);
	}

	public Spine.AnimationState state { get { Initialize(); return m_state; } }
	public Skeleton skeleton { get { Initialize(); return m_skeleton; } }

	public string AnimationName
	{
		get { return m_state == null ? _animationName : m_state.GetCurrent(0)?.Animation.Name; }
		set
		{
			if (_animationName == value) return;
			_animationName = value;
			if (m_state == null) return;
			if (string.IsNullOrEmpty(value)) m_state.ClearTrack(0);
			else m_state.SetAnimation(0, value, loop);
		}
	}

	void Awake() { Initialize(); }

	void Update() { m_state.Update(Time.deltaTime * timeScale); }

	string IScreenLine.ScreenLine()
	{
		if (skeleton.a <= 0) return null;
		var tracks = m_state.Tracks().ToList();
		string anim = tracks.Where(t => t.Key == 0).Select(t => t.Value.Animation.Name).FirstOrDefault() ?? "none";
		return "spine {path} anim=" + anim + string.Concat(tracks.Where(t => t.Key > 0).Select(t => " track" + t.Key + "=" + t.Value.Animation.Name)) + " alpha=" + EngineHost.N(skeleton.a);
	}
}

namespace Spine.Unity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineSlot : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SpineAttachment : Attribute { public SpineAttachment(string slotField = "") { } }
}
