/*
 * Shows a question's choices as a column of buttons cloned from a template, then applies the one
 * picked. ShowChoices stores the choices and numbers each button by its index. The shared
 * ClickedAction brings that index back to OnClick, which applies the choice's values, logs an
 * analytics event, destroys this object and raises finishAction. Unless loading, the buttons stay
 * hidden until a finished sentence reveals them.
 */
using BELRENEXEditor;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;
using UnityExtensions;

public class QuestionTrial : MonoBehaviour
{
    [SerializeField]
    GameObject m_questionChoices;

    [SerializeField]
    GameObject m_buttonsParent;

    /// <summary>
    /// Static, so it is shared by all instances, and Start of any new instance replaces it with an
    /// empty dictionary.
    /// </summary>
    static Dictionary<string, List<string>> m_currDict;

    public static BELRENEXAction finishAction;

    string m_currQuestion;

	// Use this for initialization
	void Start ()
    {
        m_currDict = new Dictionary<string, List<string>>();
    }

    void OnEnable()
    {
        // Both events are static, so subscribing here and unsubscribing in OnDisable keeps a
        // disabled or destroyed instance from receiving them.
        QuestionButton.ClickedAction += OnClick;
        VNUIManager.FinishSentenceAction += TransitionTaskCompleted;
    }

    void OnDisable()
    {
        QuestionButton.ClickedAction -= OnClick;
        VNUIManager.FinishSentenceAction -= TransitionTaskCompleted;
    }

    public IEnumerator ShowChoices(Dictionary<string, List<string>> choices, bool isLoad,string question)
    {
        yield return new WaitForSeconds(0.0f);
        m_currQuestion = question;
        RectTransform buttontrans = m_questionChoices.GetComponent<RectTransform>();
        m_currDict = choices;
        int numberOfChoices = choices.Count;

        // With 3 choices and a 40-unit-tall template, startPos is 40. Each next button sits 48
        // lower (height plus 8 spacing), giving y = 40, -8 and -56.
        float startPos = (numberOfChoices - 1) * (buttontrans.sizeDelta.y / 2);

        float nextY = 0;
        float spaceBetween = 8;

        for (int i = 0; i < choices.Count; i++)
        {
            if (i == 0)
            {
                GameObject button = Instantiate(m_questionChoices, new Vector2(m_questionChoices.transform.localPosition.x, startPos), Quaternion.identity);
                // With worldPositionStays false, the clone keeps its coordinates, so the position
                // passed to Instantiate becomes its local position under m_buttonsParent.
                button.transform.SetParent(m_buttonsParent.transform, false);
                button.GetComponentInChildren<Text>().text = choices.ElementAt(i).Key;
                button.GetComponentInChildren<QuestionButton>().id = i;
            }
            else
            {
                GameObject button = Instantiate(m_questionChoices, new Vector2(m_questionChoices.transform.localPosition.x, nextY), Quaternion.identity);
                button.transform.SetParent(m_buttonsParent.transform, false);
                startPos = nextY;
                button.GetComponentInChildren<Text>().text = choices.ElementAt(i).Key;
                button.GetComponentInChildren<QuestionButton>().id = i;
            }

            nextY = startPos - buttontrans.sizeDelta.y - spaceBetween;
        }





        //hides trial cara
        gameObject.transform.GetChild(2).gameObject.SetActive(false);

        if (isLoad)
        {
            m_buttonsParent.SetActive(true);
        }
        else
        {
            m_buttonsParent.SetActive(false);
        }

        yield return null;
    }

	// Update is called once per frame
	void Update () {
	
	}

    public string CurrDict
    {
        get;set;
    }

    void OnClick(params object[] param)
    {
        // param[0] is a button's index. ElementAt walks the same dictionary ShowChoices numbered,
        // so the index maps back to that button's choice while the dictionary is unchanged.
        var choice = m_currDict.ElementAt((int)param[0]);
        GameUtility.ParseAndSetValues(m_currDict[choice.Key]);

        string eventName = "choice";

        var dict = new Dictionary<string, object> {
                                { m_currQuestion, m_currDict.ElementAt((int)param[0]).Key }
                             };

        Analytics.CustomEvent(eventName, dict);

        Destroy(gameObject);

        DelegateExtensions.InvokeEvent(finishAction, true);
    }

    public void BackgroundClick()
    {
        // The story advances only while the choices are still hidden, so a click beside visible
        // buttons does nothing.
        if(!m_buttonsParent.activeSelf)
        {
            VNManager.Instance.NextCommandReceived();
        }
    }

    /// <summary>
    /// Raised when a sentence finishes, it reveals the buttons that ShowChoices left hidden.
    /// </summary>
    public void TransitionTaskCompleted(params object[] param)
    {
        if(!m_buttonsParent.activeSelf)
        {
            m_buttonsParent.SetActive(true);
        }
    }
}
