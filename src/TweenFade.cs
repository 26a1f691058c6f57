/*
 * Fades alpha on whichever of a CanvasGroup, MaskableGraphic, SpriteRenderer or child
 * SkeletonAnimation the object has. Enabling picks the direction from isInverse and starts
 * FadeSequence, which steps alpha each frame. At the end it disables the component and raises
 * finishAction and finishEvent. FadeInCoroutine and FadeOutCoroutine run a fixed 0-to-1 or 1-to-0
 * fade that callers can wait on.
 */
using BELRENEXEditor;
using UnityEngine;
using UnityEngine.UI;
using UnityExtensions;

using System.Collections;

public class TweenFade : MonoBehaviour 
{
	public float fromAlpha = 1.0f;
	public float toAlpha;
	public bool isInverse;
	float fromAlphaValue, toAlphaValue;

	float LerpT;
	public float fadeTime = 0.5f;
	public float defaultFadeTime = 0.5f;


	CanvasGroup m_canvasGroup;
	MaskableGraphic m_maskableGraphic;
    SpriteRenderer m_spriteRenderer;
    SkeletonAnimation m_skeletonAnimation;

	public BELRENEXAction finishAction;
    public UnityEngine.Events.UnityEvent finishEvent;

    public float alpha
    {
        get
        {
            // References are looked up only while all four are null. The first found wins, in the
            // order CanvasGroup, MaskableGraphic, SpriteRenderer, SkeletonAnimation; with none,
            // the getter returns 0 and the setter does nothing.
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null && m_skeletonAnimation == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
                m_maskableGraphic = GetComponent<MaskableGraphic>();
                m_spriteRenderer = GetComponent<SpriteRenderer>();
                m_skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            }

            if (m_canvasGroup)
            {
                return m_canvasGroup.alpha;
            }
            if (m_maskableGraphic)
            {
                return m_maskableGraphic.color.a;
            }
            if (m_spriteRenderer)
            {
                return m_spriteRenderer.color.a;
            }
            if (m_skeletonAnimation)
            {
                return m_skeletonAnimation.skeleton.a;
            }
            return 0;
        }
        set
        {
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null && m_skeletonAnimation == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
                m_maskableGraphic = GetComponent<MaskableGraphic>();
                m_spriteRenderer = GetComponent<SpriteRenderer>();
                m_skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            }

            if (m_canvasGroup)
            {
                m_canvasGroup.alpha = value;
            }
            else if (m_maskableGraphic)
            {
                Color color = m_maskableGraphic.color;
                color.a = value;
                m_maskableGraphic.color = color;
            }
            else if (m_spriteRenderer)
            {
                Color color = m_spriteRenderer.color;
                color.a = value;
                m_spriteRenderer.color = color;
            }
            else if (m_skeletonAnimation)
            {
                m_skeletonAnimation.skeleton.a = value;
            }
        }
    }


	void OnEnable()
	{
        LerpT = 0;
        // isInverse swaps the endpoints without touching the public fields: fromAlpha 1, toAlpha 0
        // and isInverse true fade from 0 up to 1.
        if (isInverse)
        {
            fromAlphaValue = toAlpha;
            toAlphaValue = fromAlpha;
        }
        else
        {
            fromAlphaValue = fromAlpha;
            toAlphaValue = toAlpha;
        }
        FadeInOut();
	}

    void Init()
    {
        enabled = true;
    }

	IEnumerator FadeSequence()
	{
        // LerpT advances by deltaTime / fadeTime: with fadeTime 0.5 at 60 fps each frame adds
        // about 0.033, so the fade takes about 30 frames.
        float fadingSpeed = 1f / fadeTime;
		while (LerpT < 1)
		{
            LerpT += Time.deltaTime * fadingSpeed;

            // The last step snaps to the target, so the final alpha is exact even though LerpT
            // overshoots 1.
            if (LerpT >= 1)
            {
                alpha = toAlphaValue;
                OnceFinished();
                break;
            }

            alpha = Mathf.Lerp(fromAlphaValue, toAlphaValue, LerpT);
            yield return null;
		}
	}

    void OnceFinished()
    {
        // Disabling here lets the next enable restart the fade through OnEnable.
        enabled = false;
        finishAction.InvokeEvent(true);
        finishEvent.Invoke();
    }

    void FadeInOut()
    {
        FadeInOut(fadeTime);
    }

    void FadeInOut(float newFadeTime)
    {
        // StopAllCoroutines ends any earlier fade first. Starting by name lets the
        // StopCoroutine("FadeSequence") calls in the API methods stop this run.
        StopAllCoroutines();
        fadeTime = newFadeTime;
        StartCoroutine("FadeSequence");
    }

    #region API

    /// <summary>
    /// Also overwrites fromAlpha/toAlpha and fadeTime, so later enables reuse these settings;
    /// the fade that enabling starts through OnEnable is stopped, so only this task's sequence runs.
    /// </summary>
    public IEnumerator FadeInCoroutine(float time = 0.5f)
    {
        fromAlpha = 0;
        toAlpha = 1;
        fadeTime = time;

        Init();
        StopCoroutine("FadeSequence");
        fromAlphaValue = fromAlpha;
        toAlphaValue = toAlpha;

        LerpT = 0;
        // Yielding UntilDone makes a caller's coroutine wait until this fade completes.
        yield return this.StartTask(FadeSequence()).UntilDone;
    }

    /// <summary>
    /// Mirrors FadeInCoroutine with the endpoints reversed, fading from 1 to 0 over the given time.
    /// </summary>
    public IEnumerator FadeOutCoroutine(float time = 0.5f)
    {
        fromAlpha = 1;
        toAlpha = 0;
        fadeTime = time;

        Init();
        StopCoroutine("FadeSequence");
        fromAlphaValue = fromAlpha;
        toAlphaValue = toAlpha;

        LerpT = 0;
        yield return this.StartTask(FadeSequence()).UntilDone;
    }
    #endregion

}
