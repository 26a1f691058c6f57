/*
 * Background control whose state 1 plays the ghost light tween.
 */
using UnityEngine;
using System.Collections;
using ObriTro;
using ObriTro.UI;

public class VNBGMansionScript : VNBackgroundControl 
{
	[SerializeField] CurveTweenAlpha mainLight;
	[SerializeField] CurveTweenAlpha ghostLight;

	[SerializeField]private GameObject m_rainParticle;

	public override void changeState(int state)
	{
		if(state != m_state)
		{
			base.changeState(state);
		}

		switch(state)
		{
		case 1 :
			ghostLight.Play();
			// Immediately requests state 0, which matches no case here, so it only reaches the
			// base call when 0 differs from m_state.
			changeState(0);
			break;
		}
	}
	
	
	void Start()
	{
	}

	public override void action_1()
	{
		changeState(1);
	}

	IEnumerator mainFlash()
	{
		while(true)
		{
			mainLight.Play();
		
			yield return new WaitForSeconds(mainLight.duration + 2f);
		}
	}


}
