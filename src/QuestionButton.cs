/*
 * A choice button that plays a click sound and raises the static ClickedAction with its id.
 * Because the event is static, every listener hears every button's click, and only the id tells
 * the choices apart.
 */
using BELRENEXEditor;
using UnityEngine;
using UnityExtensions;

public class QuestionButton : MonoBehaviour {

    public static BELRENEXAction ClickedAction;
    public int id = 1;

	// Use this for initialization
	void Start () {
	
	}

    public void OnClick()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        DelegateExtensions.InvokeEvent(ClickedAction,id);
    }

    public void RadioButtonOnClick()
    {
        
    }

    public void OnMouseEnter()
    {
        ObriTro.Service.Get<SoundService>().PlayOneShot("MouseHoverButton", null, 0.35f);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
