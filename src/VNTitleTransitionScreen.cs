/*
 * Shows a title card with the given text. After m_waitTimeTillFade seconds it enables the
 * TweenFade component. On fade completion it closes the topmost popup and resumes the caller
 * through the callback with true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityExtensions;
using ObriTro;

public class VNTitleTransitionScreen : MonoBehaviour
{
	[SerializeField]
	private Text m_text;

	[SerializeField]
	private float m_waitTimeTillFade;

	private BELRENEXAction m_callback;

	public void Init(string text, BELRENEXAction callback)
	{
		this.m_text.text = text;
		this.m_callback = callback;
		// The wait-and-fade coroutine starts immediately, so the text must be set before this
		// call.
		CoroutineExtensions.StartTask(this, this.waitAndFade());
	}

	private IEnumerator waitAndFade()
	{
		yield return new WaitForSeconds(this.m_waitTimeTillFade);
		base.GetComponent<TweenFade>().enabled = true;
		yield break;
	}

	public void OnFadeComplete()
	{
		// Closing the popup happens before the callback, so the card is gone by the time the
		// caller continues. Init must already have stored m_callback.
		Service.Get<PopupService>().CloseTopestPopup();
		this.m_callback.Invoke(new object[]
		{
			true
		});
	}
}
