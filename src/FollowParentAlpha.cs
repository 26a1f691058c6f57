using UnityEngine;

/// <summary>
/// Copies the parent sprite's alpha every frame and leaves its colour alone. The parent must have a
/// SpriteRenderer.
/// </summary>
public class FollowParentAlpha : MonoBehaviour {
	SpriteRenderer m_Parent, m_Self;
	// Use this for initialization
	void Start () {
		m_Parent = transform.parent.GetComponent<SpriteRenderer>();
		m_Self = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The check avoids writing the colour when it is already the same.
		if(m_Self.color.a != m_Parent.color.a)
		{
			Color newCol = m_Self.color;
			newCol.a = m_Parent.color.a;
			m_Self.color = newCol;
		}

	}
}
