/*
 * Loops an AnimationCurve and writes it, mapped from fromValue to toValue, into the "_Light" float
 * of this renderer's material every frame; the timer never stops.
 */
using UnityEngine;
using UnityEngine.Events;

public class CurveLightTween : MonoBehaviour {

    [SerializeField]
    AnimationCurve m_curve;
    [SerializeField]
    float m_duration;

    Material m_material;

    [SerializeField]
    float fromValue;
    [SerializeField]
    float toValue;

    float m_timeCounter;

	// Use this for initialization
	void Start () 
    {
        
        m_material = GetComponent<Renderer>().material;
	}
	
	// Update is called once per frame
	void Update () {
        m_timeCounter += Time.deltaTime;

        float value = m_curve.Evaluate(m_timeCounter / m_duration);
        // The curve output is remapped: fromValue 0.2, toValue 1 and a curve value of 0.5 give 0.2
        // + 0.5 * 0.8 = 0.6.
        value *= (toValue - fromValue);
        value += fromValue;

        m_material.SetFloat("_Light",value);
        Debug.LogError(value);

        if (m_timeCounter >= m_duration)
        {
            m_timeCounter = 0;
            // The integer overload of Random.Range excludes its maximum, so each new cycle lasts
            // 2, 3 or 4 seconds.
            m_duration = Random.Range(2, 5);
        }
	}
}
