/*
 * Keeps a fixed pool of clouds drifting sideways. Start spawns m_numofClouds copies of the
 * template as children, stepping x by m_gapBetweenClouds from m_toPos, each with a random height
 * and sprite. It then sets m_isLoaded so Update may run. Update slides each cloud toward x =
 * m_toPos and, when one arrives, reuses it at m_createPos with a new height and sprite.
 */
using UnityEngine;

public class CloudsHandler : MonoBehaviour {

    [SerializeField]
    private GameObject m_cloudObject;
    public Sprite[] m_cloudSprites;

    private GameObject[] m_clouds;
    private bool m_isLoaded = false;
    private float m_posx;

    public float m_minYpos;
    public float m_maxYpos;
    public float m_toPos;
    public float m_gapBetweenClouds;
    public float m_createPos;
    public float m_cloudSpeed;
    public int m_numofClouds;

	// Use this for initialization
	void Start () 
    {
        m_clouds = new GameObject[m_numofClouds];
        m_posx = m_toPos;

        for (int i = 0; i < m_numofClouds; i++)
        {
            GameObject cloud = Instantiate(m_cloudObject, new Vector3(m_posx, Random.Range(m_minYpos, m_maxYpos), -0.2f), Quaternion.identity);
            // Integer Range excludes the top value, giving an index from 0 to Length - 1; with an
            // empty sprite array it yields 0 and the lookup throws.
            int randNum = Random.Range(0,m_cloudSprites.Length);

            cloud.transform.SetParent(this.transform);
            cloud.GetComponent<SpriteRenderer>().sprite = m_cloudSprites[randNum];
            cloud.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
            // For example, m_toPos -8 with a gap of 4 places three clouds at -8, -4 and 0.
            m_posx += m_gapBetweenClouds;
            cloud.SetActive(true);
            m_clouds[i] = cloud;
        }

        m_isLoaded = true;
	}

    // Update is called once per frame
    void Update()
    {
        if (m_isLoaded)
        {
            foreach (GameObject cloud in m_clouds)
            {
                cloud.transform.localPosition = Vector3.MoveTowards(cloud.transform.localPosition, new Vector3(m_toPos, cloud.transform.localPosition.y, -0.2f), Time.deltaTime * m_cloudSpeed);
                // Exact float comparison works because MoveTowards returns the target itself once
                // the remaining distance fits in one step.
                if (cloud.transform.localPosition.x == m_toPos)
                {
                    cloud.transform.localPosition = new Vector3(m_createPos, Random.Range(m_minYpos, m_maxYpos), -0.2f);
                    int randNum = Random.Range(0, m_cloudSprites.Length);
                    cloud.GetComponent<SpriteRenderer>().sprite = m_cloudSprites[randNum];
                }
            }
        }
    }
}
