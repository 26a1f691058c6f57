/*
 * Plays an AnimationCurve once as an alpha fade. Enabling the component, by Play or by being
 * enabled in the scene, resets the timer in OnEnable. Each Update samples the curve at
 * elapsed/duration and writes it through the alpha property. When the time is used up, the
 * component disables itself and fires m_trigger.
 */
using BELRENEXEditor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CurveTweenAlpha : MonoBehaviour{

    [SerializeField]
    AnimationCurve m_curve;
    [SerializeField]
    float m_duration;
    
    [SerializeField]
    UnityEvent m_trigger;

    float m_timeCounter;

    CanvasGroup m_canvasGroup;
    MaskableGraphic m_maskableGraphic;
    SpriteRenderer m_spriteRenderer;

    public float duration
    {
        get
        {
            return m_duration;
        }
        set
        {
            m_duration = value;
        }
    }

    /// <summary>
    /// Components are looked up only while all three cached references are null. The first one
    /// found wins, in the order CanvasGroup, MaskableGraphic, SpriteRenderer, and with none of them
    /// the getter returns 0.
    /// </summary>
    public float alpha
    {
        get
        {
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
                m_maskableGraphic = GetComponent<MaskableGraphic>();
                m_spriteRenderer = GetComponent<SpriteRenderer>();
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
            return 0;
        }
        set
        {
            // Same lookup and order as the getter; with none of the three present, the write is
            // dropped.
            if (m_canvasGroup == null && m_maskableGraphic == null && m_spriteRenderer == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
                m_maskableGraphic = GetComponent<MaskableGraphic>();
                m_spriteRenderer = GetComponent<SpriteRenderer>();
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
        }
    }

    public void Play()
    {
        // A restart happens only through OnEnable, so calling Play while the tween is already
        // running does not reset it.
        enabled = true;
    }

    void OnEnable()
    {
        m_timeCounter = 0;
    }

    // Update is called once per frame
    void Update()
    {
        m_timeCounter += Time.deltaTime;

        // The curve is sampled on normalised time: with a 2 s duration, 1.5 s elapsed reads the
        // curve at 0.75.
        alpha = m_curve.Evaluate(m_timeCounter / m_duration);

        if (m_timeCounter >= m_duration)
        {
            OnEnd();
        }
    }

    void OnEnd()
    {
        // Disabling comes first, so a listener that calls Play again re-enables the component and
        // restarts it through OnEnable.
        enabled = false;
        m_trigger.Invoke();
    }

}
