/*
 * Scales the local scale from fromScale to toScale, or the reverse when isInverse is set. Awake
 * disables it, enabling resets LerpT and starts the Scale coroutine, and at the end it disables
 * itself and raises finishAction.
 */
using BELRENEXEditor;
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class TweenScale : MonoBehaviour
{
    public Vector2 fromScale = new Vector2(1,1);
    public Vector2 toScale = new Vector2(1, 1);
    public float scaleSpeed = 1f;

    Vector2 fromScaleValue;
    Vector2 toScaleValue;
    float LerpT;
    public bool isInverse;

    public BELRENEXAction finishAction;

    float currentSpeed;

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

    void OnEnable()
    {
        LerpT = 0;

        if (isInverse)
        {
            fromScaleValue = toScale;
            toScaleValue = fromScale;
        }
        else
        {
            fromScaleValue = fromScale;
            toScaleValue = toScale;
        }

        StartCoroutine(Scale());
    }

    IEnumerator Scale()
    {
        while (LerpT < 1)
        {
            // Each step waits a frame first, then advances LerpT by scaleSpeed per second:
            // scaleSpeed 1 takes one second, and 2 takes half a second.
            yield return new WaitForSeconds(0);
            LerpT += scaleSpeed * Time.deltaTime;
            if (LerpT >= 1)
            {
                objectScale = toScaleValue;
                OnceFinished();
                break;
            }

            objectScale = Vector2.Lerp(fromScaleValue, toScaleValue, LerpT);
        }
        yield return null;
    }

    void OnceFinished()
    {
        enabled = false;
        finishAction.InvokeEvent();
    }

    void Awake()
    {
        enabled = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
