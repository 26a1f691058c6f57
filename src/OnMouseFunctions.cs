/*
 * Hover feedback for a UI button. Entering makes its Image fully opaque and plays the hover sound
 * at 0.35 volume, but only when the Button is interactable. Exiting makes the Image transparent
 * again.
 */
using ObriTro;
using BELRENEXEditor;
using UnityEngine;
using UnityEngine.UI;

public class OnMouseFunctions : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnMouseEnter()
    {
        var color = gameObject.GetComponent<Image>().color;
        color.a = 1.0f;
        gameObject.GetComponent<Image>().color = color;

        if (gameObject.GetComponent<Button>().IsInteractable())
            ObriTro.Service.Get<SoundService>().PlayOneShot("MouseHoverButton", null, 0.35f);
    }

    public void OnMouseExit()
    {
        var color = gameObject.GetComponent<Image>().color;
        color.a = 0.0f;
        gameObject.GetComponent<Image>().color = color;
    }
}
