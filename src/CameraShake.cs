using UnityEngine;
using UnityExtensions;

/// <summary>
/// Shakes this object (the story view) around its resting place, then puts it back and raises
/// endShake. A shake started during another one extends it.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public static BELRENEXAction endShake;

	private bool m_isShaking;
	private float m_timeLeft;
	private float m_size;
	private Vector3 m_origin;

	/// <summary>
	/// Shakes for speed seconds, up to size units off the resting place on each axis.
	/// </summary>
	public void DoShake(float speed, float size)
	{
		if (!m_isShaking)
		{
			m_origin = transform.localPosition;
		}
		m_isShaking = true;
		m_timeLeft = speed;
		m_size = size;
	}

	void Update()
	{
		if (!m_isShaking)
		{
			return;
		}
		m_timeLeft -= Time.deltaTime;
		if (m_timeLeft > 0f)
		{
			transform.localPosition = m_origin + new Vector3(Random.Range(-m_size, m_size), Random.Range(-m_size, m_size), 0f);
			return;
		}
		transform.localPosition = m_origin;
		m_isShaking = false;
		endShake.InvokeEvent();
	}
}
