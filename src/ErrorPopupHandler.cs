/*
 * Error popup component whose Init takes a button action, title, message, button label and error
 * type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopupHandler : MonoBehaviour
{
    public void Init(BELRENEXAction buttonAction, string title, string message, string buttonName, GameErrorType errorType)
    {
    }

   

    private void OnButtonAction1Clicked()
    {
    }
}
