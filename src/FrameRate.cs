/*
 * Measures frames per second as the mean of timeScale divided by deltaTime over half-second
 * windows of unscaled time, then resets the sums for the next window.
 */
using UnityEngine;
using UnityEngine.UI;
using ObriTro;

public class FrameRate : MonoBehaviour
{
	float m_accum = 0.0f;
	int m_frames = 0;
	float m_timeLeft = 0.0f;
	float m_updateInterval = 0.5f;

	public FrameRate()
	{
	}

	void Start ()
	{
		gameObject.transform.localPosition = new Vector3(ObriTroUtilities.RootScreenWidth()/2, ObriTroUtilities.RootScreenHeight()/2, 0);
	}

	void Update () 
	{
		m_timeLeft -= Time.unscaledDeltaTime;
		// With timeScale 1 and deltaTime 0.02, each frame adds 50. Frames with zero deltaTime add
		// 0 but are still counted.
		m_accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
		m_frames++;
		
		if( m_timeLeft <= 0.0 )
		{
			float fFps = m_accum / m_frames;
			string sFormat = string.Format("{0:F2} FPS", fFps);

			m_timeLeft = m_updateInterval;
			m_accum = 0.0f;
			m_frames = 0;
		}
	}
}
