/*
 * Sets up the menu's Spine skeletons on start. It clears the attachments of the chandelier
 * skeleton's first five slots and loops its "Chadelier" animation on track 0. It then hides slot 2
 * by zero alpha and slot 5 by clearing its attachment on this object's own skeleton.
 */
using UnityEngine;
using Spine;

public class MainMenuHandler : MonoBehaviour {
	[SerializeField] GameObject m_chandelierBG;
	Slot[] m_chandelierObjects;

	Slot[] m_spineObjects;

	void Start () {
		m_chandelierObjects = m_chandelierBG.GetComponent<SkeletonAnimation>().skeleton.slots.Items;

		for(int i = 0; i < 5; i++)
		{
			m_chandelierObjects[i].attachment = null;
		}

		m_chandelierBG.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Chadelier", true);
		m_spineObjects = new Slot[GetComponent<SkeletonAnimation>().skeleton.slots.Count];
		m_spineObjects = GetComponent<SkeletonAnimation>().skeleton.slots.Items;
		m_spineObjects[2].A = 0f;
		m_spineObjects[5].attachment = null;
	}

	void StartGhostAppreance()
	{
		GetComponent<SkeletonAnimation>().state.SetAnimation(2, "Ghost 2", false);
	}

	void Update () {

	}
}
