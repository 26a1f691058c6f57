/*
 * A numbered page button for the save/load panel. A click plays a sound and asks the
 * VNSaveLoadHandler on m_mainScript to fill the panel for page m_id. ButtonColorOn and
 * ButtonColorOff switch between white text on an opaque image and grey text on a transparent one.
 */
using BELRENEXEditor;
using UnityEngine;
using UnityEngine.UI;

public class PageButtonHandler : MonoBehaviour
{
    [SerializeField]
    int m_id;
    [SerializeField]
    GameObject m_mainScript;

    // Use this for initialization
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            onClickPageNo();
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onClickPageNo()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        m_mainScript.GetComponent<VNSaveLoadHandler>().InitSaveLoadPanelData(m_id);
    }

    public void ButtonColorOff()
    {
        GetComponentInChildren<Text>().color = Color.grey;

        var color = GetComponent<Image>().color;
        color.a = 0.0f;
        GetComponent<Image>().color = color;
    }

    public void ButtonColorOn()
    {
        GetComponentInChildren<Text>().color = Color.white;

        var color = GetComponent<Image>().color;
        color.a = 1.0f;
        GetComponent<Image>().color = color;
    }
}
