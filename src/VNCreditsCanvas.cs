using UnityEngine;
using ObriTro;

/// <summary>
/// This class controls the Credits panel.
/// </summary>
public class VNCreditsCanvas : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        return;
    }
	
	// Update is called once per frame
	void Update()
    {
        return;
	}

    /// <summary>
    /// This closes the credits panel.
    /// </summary>
    public void Close()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        // This closes every popup rather than only the top one, unlike the other panels.
        Service.Get<PopupService>().CloseAllPopups();
        return;
    }
}
