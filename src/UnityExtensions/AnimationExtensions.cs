/*
 * Extension helpers for legacy Animation components: they set the time and speed of clip states
 * and then play, and the ToEnd variants wait until playback stops. Every method returns quietly on
 * a null Animation, and an empty clip name selects the default clip. PlayAnimationToEnd and
 * PlaySpeedUpAnimationToEnd wrap their waiting coroutine in ObriTro.Task.Create with the given
 * MonoBehaviour. They hand back its UntilDone coroutine for the caller to yield on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityExtensions
{

    public static class AnimationExtensions
    {
        /// <summary>
        /// Moves every state to its end with speed -1 so the clip runs backward to the start; a
        /// null name counts as not empty and goes to Play(name).
        /// </summary>
        public static void Reverse(this Animation animation,string name = "")
        {
            if (animation != null)
            {
                foreach (AnimationState animState in animation)
                {
                    animState.time = animState.length;
                    animState.speed = -1;
                }

                if(name != string.Empty)
                {
                    animation.Play(name);
                }
                else
                {
                    animation.Play();
                }
            }
        }
        /// <summary>
        /// Speed is applied to every state even when one is already playing, and then playback is
        /// not restarted; a multiplier of 2 doubles the rate and 0 freezes it.
        /// </summary>
        public static void PlayWithSpeedup(this Animation animation, float speedMul, string name="")
        {
            if (animation != null)
            {
                foreach (AnimationState animState in animation)
                {
                    animState.speed = 1 * speedMul;
                }

                if(animation.isPlaying)
                    return;
                else
                {
                    if (name != string.Empty)
                    {
                        animation.Play(name);
                    }
                    else
                    {
                        animation.Play();
                    }
                }

            }
        }



        /// <summary>
        /// Rewinds every state to time 0 at normal speed without starting or stopping playback.
        /// </summary>
        public static void Reset(this Animation animation)
        {
            if (animation != null)
            {
                foreach (AnimationState animState in animation)
                {
                    animState.time = 0;
                    animState.speed = 1;
                }
            }
        }

        /// <summary>
        /// Sets every state to its end but leaves speed unchanged and does not play.
        /// </summary>
        public static void JumpToEnd(this Animation animation)
        {
            if (animation != null)
            {
                foreach (AnimationState animState in animation)
                {
                    animState.time = animState.length;
                }
            }
        }


        public static void TryPlayClip(this Animation animation,string clipName)
        {
            if (animation != null)
            {
                if (clipName != string.Empty)
                {
                    // The indexer returns null for an unknown clip name, which is then skipped
                    // silently.
                    AnimationState state = animation[clipName];
                    if (state != null)
                    {
                        animation.Play(clipName);
                    }
                }
                else
                {
                    animation.Play();
                }
            }
        }


        public static void Loop(this Animation animation, string clipName="")
        {
            if (animation != null)
            {
                if(clipName != string.Empty)
                {
                    AnimationState state =  animation[clipName];
                    if (state != null)
                    {
                        state.wrapMode = WrapMode.Loop;
                        animation.Play(clipName);
                    }
                }
                else
                {
                    // With an empty name the default clip's wrap mode is changed; if no default
                    // clip is assigned, animation.clip is null and this throws.
                    animation.clip.wrapMode = WrapMode.Loop;
                    animation.Play();
                }

            }
        }


        public static Coroutine PlayAnimationToEnd(this Animation animation, string clipName = "", bool startNow = false, MonoBehaviour monoClass = null)
        {
            return ObriTro.Task.Create(monoClass, PlayTillEnd(animation, clipName, startNow)).UntilDone;
        }

        private static IEnumerator PlayTillEnd(Animation animation, string clipName="", bool starNow = false)
        {
            // A null Animation or an inactive object ends the wait at once without playing
            // anything.
            if (animation == null || !animation.gameObject.activeSelf)
            {
                yield break;
            }

            // Without startNow, the coroutine only waits for whatever is already playing, and ends
            // on the first check if nothing is.
            if (starNow)
            {
                if (clipName != string.Empty)
                {
                    var animState = animation[clipName];
                    if (animState != null)
                    {
                        animation.Play(clipName);
                    }
                    else
                    {
                        yield break;
                    }
                }
                else
                {
                    animation.Play();
                }

            }

            // The null check also ends the wait if the component is destroyed mid-play, since
            // Unity reports destroyed objects as null.
            while (animation != null && animation.isPlaying)
            {
                yield return null;
            }
        }

   public static Coroutine PlaySpeedUpAnimationToEnd(this Animation animation, string clipName = "", bool startNow = false,float speedUp = 1, MonoBehaviour monoClass = null)
        {
            return ObriTro.Task.Create(monoClass, PlaySpeedupTillEnd(animation, clipName, startNow,speedUp)).UntilDone;
        }

        private static IEnumerator PlaySpeedupTillEnd(Animation animation, string clipName="", bool starNow = false,float speedUp=1)
        {
            if (animation == null || !animation.gameObject.activeSelf)
            {
                yield break;
            }

            if (starNow)
            {
                if (clipName != string.Empty)
                {
                    var animState = animation[clipName];
                    if (animState != null)
                    {
                        // Only the named state's speed changes, while the default-clip path
                        // changes every state; the new speed remains after playback ends.
                        animState.speed = 1 * speedUp;
                        animation.Play(clipName);
                    }
                    else
                    {
                        yield break;
                    }
                }
                else
                {
                    foreach (AnimationState animState in animation)
                    {
                        animState.speed = 1 * speedUp;
                    }
                    animation.Play();
                }

            }

            while (animation != null && animation.isPlaying)
            {
                yield return null;
            }
        }


    }
}
