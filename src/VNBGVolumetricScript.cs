/*
 * Keeps the scale and alpha tweens going with random durations between fromTime and toTime, 10 and
 * 20 by default. Start begins only the scale tween, and each done handler sets its tween enabled
 * again with a fresh random duration.
 */
using UnityEngine;
using ObriTro;
using ObriTro.UI;

public class VNBGVolumetricScript : MonoBehaviour {
	[SerializeField] bool m_isMaster;
	[SerializeField] float fromTime = 10f;
	[SerializeField] float toTime = 20f;

	CurveTweenScale m_Scale;
	CurveTweenAlpha m_Alpha;

	// Use this for initialization
	void Start()
	{
		m_Scale = GetComponent<CurveTweenScale>();
		m_Alpha = GetComponent<CurveTweenAlpha>();
		OnCurveTweenDone();
	}
    
	public void OnCurveTweenDone()
	{
		m_Scale.enabled = true;
		m_Scale.duration = Random.Range(fromTime, toTime);
	}

	public void OnAlphaTweenDone()
	{
		m_Alpha.enabled = true;
		m_Alpha.duration = Random.Range(fromTime, toTime);
	}
    
    // Update is called once per frame
    void Update () 
    {
		
	}
}
