/*
 * Plays the main theme on wake, and restarts through the scene service when the end button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ObriTro;

public class EndDemo : MonoBehaviour {
	void Awake() {
		Service.Get<SoundService> ().playBGM ("LetterMainTheme", 1.0f, 1.0f, 128);
	}

	public void EndDemoClicked() {
		Service.Get<SceneService> ().Restart ();
	}
}
