using UnityEngine;
using UnityEngine.UI;
using ObriTro;

/// <summary>
/// This class controls the confirmation panel.
/// </summary>
public class VNConfirmationScript : MonoBehaviour
{
    /// <summary>
    /// This is an enum holding the type of actions.
    /// </summary>
    private enum Actions
    {
        Save,
        Quit
    }

    /// <summary>
    /// A reference of the question object.
    /// </summary>
    [SerializeField]
    private GameObject m_questionText;

    /// <summary>
    /// A reference to the Save/Load script.
    /// </summary>
    private VNSaveLoadHandler m_saveload;

    /// <summary>
    /// A save ID if needed.
    /// </summary>
    private int m_id;

    /// <summary>
    /// The action to use.
    /// </summary>
    private Actions m_action;

    /// <summary>
    /// This function will set up all variables given parameters.
    /// </summary>
    /// <param name="action">Save or quit.</param>
    /// <param name="message">The question to ask.</param>
    /// <param name="saveScript">A reference to the Save/Load script.</param>
    /// <param name="id">The save ID.</param>
    public void Init(int action, string message, VNSaveLoadHandler saveScript, int id)
    {
        //Set the question to ask
        m_questionText.GetComponent<Text>().text = message;
        //Set the action.
        m_action = (Actions)action;
        //Set the saveload script
        m_saveload = saveScript;
        //Set the save ID
        m_id = id;
        return;
    }

    // Update is called once per frame
    void Update()
    {
        return;
    }

    /// <summary>
    /// This function will call the given action of the button.
    /// Currently the actions are to save or to quit.
    /// </summary>
    public void Yes()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

        switch (m_action)
        {
            //Save the game
            case (Actions.Save):
                m_saveload.SaveGame(m_id);
                // The popup closes only after SaveGame returns; Quit instead restarts the scene
                // and leaves the popup to it.
                Service.Get<PopupService>().CloseTopestPopup();
                break;

            //Quit the game
            case (Actions.Quit):
                Service.Get<SceneService>().Restart(string.Empty);
                break;

            default:
                break;
        }
        return;
    }

    /// <summary>
    /// This function will cancel the action asked of the player.
    /// </summary>
    public void Cancel()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        Service.Get<PopupService>().CloseTopestPopup();
        return;
        
    }
}
