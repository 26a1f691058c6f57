/*
 * Scales the local scale along the chosen axes by an AnimationCurve played once, relative to the
 * scale captured in Start. Enabling restarts it; at the end it disables itself and fires
 * m_trigger.
 */
using BELRENEXEditor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CurveTweenScale : MonoBehaviour {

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

    [SerializeField]
    bool m_isX;
    [SerializeField]
    bool m_isY;

    public Vector2 m_initialSize;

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

    public Vector2 objectScale
    {
        get
        {
            return transform.localScale;
        }
        set
        {
            // Assigning a Vector2 to localScale sets the z scale to 0.
            transform.localScale = value;
        }
    }

    void Start()
    {
        // Captured once, so curve values act as multipliers of this base scale, and later plays
        // reuse it rather than the current scale.
        m_initialSize = transform.localScale;
    }

    public void Play()
    {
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


        float scale = m_curve.Evaluate(m_timeCounter / m_duration);
        Vector2 targetScale = m_initialSize;

        // Unselected axes keep the base value: base (2, 1) with only m_isX and a curve value of
        // 0.5 gives (1, 1).
        if (m_isX)
        {
            targetScale.x = scale * m_initialSize.x;
        }
        if( m_isY)
        {
            targetScale.y = scale * m_initialSize.y;
        }

        objectScale = targetScale;

        if (m_timeCounter >= m_duration)
        {
            OnEnd();
        }
    }

    void OnEnd()
    {
        enabled = false;
        m_trigger.Invoke();
    }
}
