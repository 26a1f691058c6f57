/*
 * On start, tweens the object from where it stands to (0, -9) and its scale down to 0.25, each at
 * speed 0.01, using the TweenMove and TweenScale components already on it.
 */
using UnityEngine;

public class GhostLimpingHandler : MonoBehaviour {
    

	// Use this for initialization
	void Start () 
    {
        Limping();
	}

    private void Limping()
    {
        TweenMove tween = GetComponent<TweenMove>();
        tween.fromPosition = transform.position;
        tween.toPosition = new Vector2(0,-9 );
        tween.objSpeed = 0.01f;
        tween.enabled = true;

        TweenScale scaleTween = GetComponent<TweenScale>();
        scaleTween.fromScale = transform.localScale;
        scaleTween.toScale = new Vector2(0.25f,0.25f);
        scaleTween.scaleSpeed = 0.01f;
        scaleTween.enabled = true;
    }

	// Update is called once per frame
	void Update () 
    {
	
	}
}
