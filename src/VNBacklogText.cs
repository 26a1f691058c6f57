using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ObriTro;

/// <summary>
/// This class controls the backlog panel.
/// </summary>
public class VNBacklogText : MonoBehaviour
{
    /// <summary>
    /// A reference to the close panel button. (Optional)
    /// </summary>
    [SerializeField]
    private GameObject m_closeButton;
    /// <summary>
    /// A reference to the backlog text.
    /// </summary>
    [SerializeField]
    private GameObject m_backlogText;
    /// <summary>
    /// A reference to the empty text list.
    /// This is used to store the original text components when a new dialog is being written. 
    /// </summary>
    [SerializeField]
    private GameObject m_backlogTextPanel;
    /// <summary>
    /// The dictionary containing all dialog information.
    /// </summary>
    private Dictionary<string, string> dialogDict;

    // Use this for initialization
    void Start()
    {
        //Start the coroutine to start creating the text
        StartCoroutine(PanelTextDelay());
        //Set backlog to be on
        VNManager.Instance.m_isBacklogOn = true;
        //Set the dialog dictionary
        dialogDict = VNManager.Instance.m_dialogDict;
        return;
    }

    void Update()
    {
        // Escape or right click closes the panel without the click sound that ClosePanel plays.
        if (Input.GetKeyDown(KeyCode.Escape) ||
            Input.GetMouseButtonDown(1))
        {
            VNManager.Instance.m_isBacklogOn = false;

            Service.Get<PopupService>().CloseTopestPopup();
        }

        return;
    }

    /// <summary>
    /// This closes the backlog panel.
    /// </summary>
    public void ClosePanel()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        VNManager.Instance.m_isBacklogOn = false;

        Service.Get<PopupService>().CloseTopestPopup();
    }

    /// <summary>
    /// This is needed to give Unity time to put in all of the text after the panel is created.
    /// </summary>
    /// <returns>IEnumerator</returns>
    IEnumerator PanelTextDelay()
    {
        // Waiting zero seconds still defers the loop by one frame, after the panel's layout
        // exists.
        yield return new WaitForSeconds(0f);

        foreach (KeyValuePair<string, string> pair in dialogDict)
        {
            // The template's text is changed before each clone, so every copy carries one entry;
            // the template itself is hidden at the end.
            m_backlogText.GetComponent<Text>().text = pair.Value;
            GameObject panelText = (Instantiate(m_backlogText, new Vector2(0, 0), Quaternion.identity) as GameObject);
            panelText.transform.SetParent(m_backlogTextPanel.transform, false);
        }

        m_backlogText.SetActive(false);
        yield break;
    }
}
