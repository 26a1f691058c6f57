/*
 * Spine ghost background that switches to the mouth-transition animation on action_1. Whenever an
 * event whose string value trims to "anim" fires, it plays the animation with that event's name.
 */
using UnityEngine;
using Spine;
using ObriTro;


public class GhostAction : VNBackgroundControl {
    [SerializeField]
    private SkeletonAnimation m_ghostAnimation;

    void Start()
    {

        m_ghostAnimation.state.Event += CharacterEvent;

    }

   public override void action_1()
    {
        m_ghostAnimation.AnimationName = "mouth-transition";
    }

    void CharacterEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.String != null && e.String.Trim() == "anim")
        {
            m_ghostAnimation.AnimationName = e.Data.Name;
        }
    }

}
