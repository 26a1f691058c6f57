using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using ObriTro;

/// <summary>
/// This class controls the game over screen.
/// </summary>
public class VNGameOverScript : MonoBehaviour
{
    /// <summary>
    /// Reference of the Continue button.
    /// </summary>
    [SerializeField]
    private GameObject m_continueButton;
    /// <summary>
    /// Reference of the Quit button.
    /// </summary>
    [SerializeField]
    private GameObject m_quitButton;
    
    /// <summary>
    /// This function initalizes the canvas.
    /// </summary>
    public void Init()
    {
        //Set the game over screen bool to true
        VNManager.Instance.m_isGameOverScreenOn = true;
        //Get the fade script and set up some variables to fade in
        TweenFade fadescript = this.GetComponent<TweenFade>();
        fadescript.fromAlpha = 0;
        fadescript.toAlpha = 1;
        fadescript.enabled = true;
        return;
    }

    /// <summary>
    /// Start is called before Update.
    /// </summary>
    private void Start()
    {
        //Add listener which calls a function when the button is clicked
        m_continueButton.GetComponent<Button>().onClick.AddListener(() => { Continue(); });
        m_quitButton.GetComponent<Button>().onClick.AddListener(() => { Quit(); });
        return;
    }

    /// <summary>
    /// This function will be called when the continue button has been pressed.
    /// </summary>
    private void Continue()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        Analytics.CustomEvent("quicktimefailedchoice", new Dictionary<string, object>
        {
            { "Continue", string.Empty},
        });

        //Load the game from path one. This will force a replay for the quick time.
        ObriTro.GameLoader.Instance.LoadGame(1000);
        // The load flag must be set before the scene switch so the new scene restores the loaded
        // state.
        GameUtility.GetGamePlayer().isLoadGame = true;
        Service.Get<SceneService>().VNSceneScreen(true);
        return;
    }

    /// <summary>
    /// This function will be called when the quit button has been pressed.
    /// </summary>
    private void Quit()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        Analytics.CustomEvent("quicktimefailedchoice", new Dictionary<string, object>
        {
            { "Quit", string.Empty},
        });

        //Bring up a confirmation panel to either yes or no depending on the action listed. (In this case, returning to the menu)
        string message = "Return to main menu? You will lose all unsaved progress.";
        // The panel asks for confirmation first; analytics has already recorded Quit even if the
        // player cancels.
        Service.Get<PopupService>().ShowConfirmationCanvas((int)ConfirmationAction.Restart, message);
        return;
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    private void Update()
    {

        return;
    }
}
