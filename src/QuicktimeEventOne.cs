/*
 * A button-mash quick-time event. After a 0.15 s start delay, the bar drains at m_decaySpeed per
 * second, and each Z press adds m_increaseSpeed, spawns a rising tap text and plays a sound.
 * Filling the bar before m_timeLimit runs out destroys the object and calls onComplete; otherwise
 * onFailed is called.
 */
using BELRENEXEditor;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityExtensions;

public class QuicktimeEventOne : VNQuicktimeEventControl
{
    [SerializeField]
    Image m_ProgressBarImage;
    float m_progress;

    [SerializeField]
    float m_decaySpeed;
    [SerializeField]
    float m_increaseSpeed;

    [SerializeField]
    Image m_ButtonImage;
    [SerializeField]
    Sprite[] m_ButtonStates;

    [SerializeField]
    QuicktimeTapText m_TapTemplate;
    [SerializeField]
    float m_timeLimit;
    [SerializeField]
    GameObject m_quicktimeEvent;

    bool isStarted;

    ObriTro.Task m_task;
    // Use this for initialization
    void Start()
    {
        isStarted = false;
        Invoke("DelayStart",0.15f);
    }

    void DelayStart()
    {
        isStarted = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isStarted)
        {
            // The player gains only by pressing faster than the drain: with decay 0.5 and increase
            // 0.1, six presses per second net +0.1 per second.
            m_progress -= m_decaySpeed * Time.deltaTime;

            if (m_progress < 0)
                m_progress = 0;

            if (Input.GetKeyDown(KeyCode.Z))
            {
                // A press adds m_increaseSpeed, whatever the frame rate.
                m_progress += m_increaseSpeed;
                m_ButtonImage.sprite = m_ButtonStates[1];

                // After a press the template is inactive for a while, so a clone made then starts
                // inactive and must be activated explicitly.
                var tapObject = Instantiate(m_TapTemplate.gameObject, m_TapTemplate.transform.position, Quaternion.identity);
                QuicktimeTapText tapText = tapObject.GetComponent<QuicktimeTapText>();
                tapText.gameObject.SetActive(true);
                tapText.transform.SetParent(m_quicktimeEvent.transform);
                // SetParent keeps the world position here, and the scale is reset to one after
                // re-parenting.
                tapText.transform.localScale = Vector3.one;
                tapText.Move();
                Invisible();
                ObriTro.Service.Get<SoundService>().PlayOneShot("Doorlock1SFX");
            }

            else if (Input.GetKeyUp(KeyCode.Z))
            {
                m_ButtonImage.sprite = m_ButtonStates[0];
            }

            // fillAmount is a 0..1 fraction, matching the success threshold of 1.
            m_ProgressBarImage.fillAmount = m_progress;
            // A full bar wins even in the frame the time runs out, so only one end fires.
            if (m_progress >= 1)
                OnQuickTimeEnd(true);

            m_timeLimit -= Time.deltaTime;

            if (m_timeLimit <= 0 && m_progress < 1)
                OnQuickTimeEnd(false);
        }
    }

    void OnQuickTimeEnd(bool isSuccess)
    {
        Destroy(gameObject);
        if (isSuccess)
        {
            onComplete();
        }
        else
        {
            onFailed();
        }
    }

	public void Invisible()
	{
		
		m_TapTemplate.gameObject.SetActive (false);

		// Killing the pending task restarts the wait on every press, so the template reappears
		// only one fade time after the last press.
		if (m_task != null)
			m_task.Kill ();

		m_task = this.StartTask (reappear ());
	}

	IEnumerator reappear()
	{
		yield return new WaitForSeconds (m_TapTemplate.m_fade.fadeTime);
		m_TapTemplate.gameObject.SetActive(true);
	}

}
