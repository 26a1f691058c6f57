/*
 * Moves the object's world position in a straight line from fromPosition to toPosition. Awake
 * disables it, enabling starts the Movement coroutine, and at the end it disables itself and
 * raises finishAction and finishEvent.
 */
using BELRENEXEditor;
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class TweenMove : MonoBehaviour {
    public Vector2 fromPosition;
    public Vector2 toPosition;

	public float objSpeed = 0.5f;

	float LerpT;

	public Vector2 objectPosition
	{
		get
		{
			return transform.position;
		}
		set
		{
			// Assigning a Vector2 to the position sets z to 0.
			transform.position = value;
		}
	}

    public BELRENEXAction finishAction;
    public UnityEngine.Events.UnityEvent finishEvent;

    void OnEnable()
    {
        LerpT = 0;
        StartCoroutine(Movement());
    }
	
	IEnumerator Movement()
	{
		while(LerpT < 1)
		{
			yield return new WaitForSeconds (0);
			// objSpeed is the fraction covered per second, so 0.5 makes the move take 2 seconds.
			LerpT += objSpeed * Time.deltaTime;
            if (LerpT >= 1)
            {
                objectPosition = toPosition;
                OnceFinished();
                break;
            }

			objectPosition = Vector2.Lerp (fromPosition, toPosition, LerpT);	
		}
		yield return null;
	}

    void OnceFinished()
    {
        enabled = false;
        finishAction.InvokeEvent();
        if(finishEvent != null)
            finishEvent.Invoke();
    }

    void Awake()
    {
        enabled = false;
    }
	
	// Update is called once per frame
	void Update () {
        
	}
}
