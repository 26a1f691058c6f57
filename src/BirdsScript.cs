/*
 * Flies the object horizontally and can repeat the flight. BirdsFly sets up and enables the
 * object's TweenMove from the current position to x = m_toPos, keeping y and z, and saves that
 * start position. RepositionBirds snaps back to the saved position and calls BirdsFly again later.
 */
using UnityEngine;

public class BirdsScript : MonoBehaviour {

    private TweenMove m_birdsTween;
    private Vector3 m_startPos;

    public float m_toPos;
    public float m_birdSpeed;
    public float m_alphaValue;

	// Use this for initialization
	void Start () 
    {
        BirdsFly();
        Spine.Skeleton skele = GetComponent<SkeletonAnimation>().skeleton; 
        skele.a = m_alphaValue;
	}

    private void BirdsFly()
    {
        m_birdsTween = GetComponent<TweenMove>();
        m_birdsTween.fromPosition = this.transform.position;
        m_birdsTween.toPosition = new Vector3(m_toPos,this.transform.position.y,this.transform.position.z);
        m_birdsTween.objSpeed = m_birdSpeed;
        m_birdsTween.enabled = true;
        m_startPos = this.transform.position;
    }

    public void RepositionBirds()
    {
        this.transform.position = m_startPos;
        // Integer Random.Range excludes the top value, so the delay is 2 to 5 whole seconds.
        int invokeTime = UnityEngine.Random.Range(2,6);
        Invoke("BirdsFly",invokeTime);
    }
}
