/*
 * Maps actions 1 to 3 onto states that show or hide the attic's ghost objects.
 */
using UnityEngine;
using ObriTro;
using ObriTro.UI;

public class VNBGAtticScript : VNBackgroundControl {
	[SerializeField]private GameObject m_ghost;
	[SerializeField]private GameObject m_ghostSteady;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// The base call runs only when the state changes, but the switch runs every time. State 3
	/// hides only the steady ghost, and other values change no objects.
	/// </summary>
	public override void changeState(int state)
	{
		if(state != m_state)
		{
			base.changeState(state);
		}

		switch(state)
		{
			case 1 :
			m_ghost.SetActive(true);
			break;
			
			case 2 :
			m_ghostSteady.SetActive(true);
			break;
			
			case 3 :
			m_ghostSteady.SetActive(false);
			break;
			
				
		}
	}
	
	public override void action_1()
	{
		changeState(1);
	}
	
	public override void action_2()
	{
		changeState(2);
	}

	public override void action_3()
	{
		changeState(3);
	}
}
