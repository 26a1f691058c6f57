/*
 * Floating tap text. Start aims its TweenMove 100 units above where the text appears. Move enables
 * the fade and move tweens, which start on enable, and OnDoneFade destroys the object.
 */
using BELRENEXEditor;
using UnityEngine;

public class QuicktimeTapText : MonoBehaviour 
{
    [SerializeField]
    public TweenFade m_fade;
    [SerializeField]
    TweenMove m_move;

	// Use this for initialization
	void Start () 
    {
        m_move.fromPosition = transform.position;
        m_move.toPosition = transform.position + new Vector3(0.0f, 100.0f, 0.0f);
	}

    public void Move()
    {
        m_fade.enabled = true;
        m_move.enabled = true;
    }

    public void OnDoneFade()
    {
        Destroy(gameObject);
    }

	// Update is called once per frame
	void Update () 
    {
	
	}
}
