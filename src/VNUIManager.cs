/*
 * Drives a visual-novel screen: name tag, typewriter text box, speaker portrait, character sprites
 * and one background. StartSentence resets typing state and starts TextScroller, which queues
 * words one at a time, wraps them by measuring a hidden Text, and reveals them letter by letter,
 * turning [i], [b], [/i] and [/b] tokens into rich-text tags. FinishText stops the coroutine and
 * shows the whole sentence at once. Both paths invoke FinishSentenceAction. Init must run first,
 * because it creates the character and portrait dictionaries. ToDict and FromDict save and rebuild
 * this state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObriTro;
using UnityExtensions;


public class VNUIManager : MonoBehaviour {

	[SerializeField] Text m_VNNameTag;
	[SerializeField] Text m_VNTextBox;
	[SerializeField] Text m_VNTextBoxTemporary;
	[SerializeField] Image m_VNPortrait;

	/// <summary>
	/// Index into m_sentenceToPrint of the next character to reveal.
	/// </summary>
	private int m_currentLetterIndex = 0;
	/// <summary>
	/// Count of tag characters before the insertion point: 3 for each opened &lt;i&gt; or &lt;b&gt;
	/// and 4 for each closing tag passed. While a style is open, letters go in at m_tagIndex +
	/// m_currentLetterIndex, so they land inside the empty tag pair.
	/// </summary>
	private int m_tagIndex = 0;
	private bool isItalized = false;
	private bool isBold = false;
	/// <summary>
	/// The sentence is split on single spaces, so a tag token is only recognised when it stands as
	/// its own word.
	/// </summary>
	private string[] words;
	/// <summary>
	/// Read once in Init, so later size changes to the box are not reflected in wrapping.
	/// </summary>
	private float m_sentenceTextboxWidth;
	private string m_currentSentence;
	/// <summary>
	/// Holds the words queued so far, without tags, with "\n" placed before any word that would
	/// overflow the box.
	/// </summary>
	private string m_sentenceToPrint;
	private int m_currentWordIndex = 0;


	/// <summary>
	/// Read from PlayerPrefs "TextSpeedValue", which is 0 when unset, at each TextScroller start.
	/// Each tick waits a tenth of it in seconds, e.g. 0.5 gives 0.05 s per letter.
	/// </summary>
	public float m_sentenceTextSpeed;




	public Dictionary<string, VNCharacterControl> m_CharDictionary;
	private Dictionary<string, string> m_CharPortrait;
	/// <summary>
	/// Static, so shared by every instance, and invoked once a sentence is fully shown by either
	/// the scroller or FinishText.
	/// </summary>
	public static BELRENEXAction FinishSentenceAction;

	private VNBackgroundControl m_VNSpriteBG;

	[SerializeField] GameObject m_VNQuestionCanvas;

	string m_currentSpeaker;
	string m_portraitName;

	[SerializeField] GameObject m_VNWholeTextBox;
	[SerializeField] GameObject m_VNButtonCanvas;



	public void Init() {
		m_CharDictionary = new Dictionary<string,VNCharacterControl>();
		m_CharPortrait = new Dictionary<string, string>();

		m_sentenceTextboxWidth = m_VNTextBox.rectTransform.rect.width;
	}

	void Update () {

	}


	void Awake() {
		// Registers this manager on the game player so other code can reach it.
		GameUtility.GetGamePlayer().m_vnuiManager = this;

	}


	public void StartSentence(string sentence, string name) {
		ChangeName(name);
		m_currentLetterIndex = 0;

		m_sentenceToPrint = string.Empty;
		m_currentWordIndex = 0;

		m_tagIndex = 0;
		isItalized = false;
		isBold = false;
		m_currentSentence = sentence;
		words = m_currentSentence.Split(' ');
		
		// Started by name so FinishText can stop it with StopCoroutine using the same string.
		StartCoroutine("TextScroller");
	}

	/// <summary>
	/// Example: "Hi [i] there" types "Hi " letter by letter, then appends "&lt;i&gt;&lt;/i&gt;" and
	/// queues "there ", whose letters are inserted between the tags.
	/// </summary>
	IEnumerator TextScroller() {
		m_sentenceTextSpeed = PlayerPrefs.GetFloat("TextSpeedValue");

		m_VNTextBox.text = m_sentenceToPrint;


		while(true) {
			yield return new WaitForSeconds(m_sentenceTextSpeed*0.1f);

			if(m_currentLetterIndex < m_sentenceToPrint.Length) {
				// With a style open, the letter goes before the closing tag or tags; otherwise it
				// is appended.
				if(isItalized || isBold) {
					m_VNTextBox.text = m_VNTextBox.text.Insert(m_tagIndex + m_currentLetterIndex, m_sentenceToPrint[m_currentLetterIndex].ToString() );
				}
				else {
					m_VNTextBox.text += m_sentenceToPrint[m_currentLetterIndex];
				}
				
				m_currentLetterIndex++;
			}
			else {
				// This point is reached only when every word is queued and every letter shown.
				if(m_currentWordIndex >= words.Length) {
					FinishSentenceAction.InvokeEvent();
					break;
				}

				bool isExcess = false;
				// ProcessTags may advance m_currentWordIndex, so the check below looks at the word
				// after the tag. Two tags in a row are therefore handled on successive ticks.
				ProcessTags(words[m_currentWordIndex]);

				if(m_currentWordIndex < words.Length 
					&& words[m_currentWordIndex] != "[b]" && words[m_currentWordIndex] != "[i]" 
					&& words[m_currentWordIndex] != "[/b]" && words[m_currentWordIndex] != "[/i]") {
					//print word from last word	
					//test word first
					m_VNTextBoxTemporary.text = m_VNTextBox.text + words[m_currentWordIndex] + " ";
					//check if should make newline
					if(LayoutUtility.GetPreferredWidth(m_VNTextBoxTemporary.rectTransform) > m_sentenceTextboxWidth) {
						isExcess = true;
					}					

					// The newline then becomes a queued character like any letter, so it is typed
					// in order.
					if(isExcess) {
						m_sentenceToPrint += "\n";
					}
					m_sentenceToPrint += words[m_currentWordIndex];
					m_sentenceToPrint += " ";
					m_currentWordIndex++;
				}
				

			}

		}
		yield return null;
	}

	/// <summary>
	/// Consumes one tag token. An opening tag writes an empty pair and moves m_tagIndex past its
	/// 3-character opening.
	/// </summary>
	private void ProcessTags(string word) {
		if(word == "[i]") {
			if(isBold) {
				// E.g. with "<b>ab</b>" shown, m_tagIndex 3 and two letters, the pair goes in at
				// 5, giving "<b>ab<i></i></b>", and m_tagIndex becomes 6.
				m_VNTextBox.text = m_VNTextBox.text.Insert(m_tagIndex + m_currentLetterIndex, "<i></i>");
			}
			else {
				m_VNTextBox.text += "<i></i>";
			}
			
			isItalized = true;
			m_currentWordIndex++;

			m_tagIndex += 3; //size of <i>
		}
		
		if(word == "[b]") {
			if(isItalized) {
				m_VNTextBox.text = m_VNTextBox.text.Insert(m_tagIndex + m_currentLetterIndex, "<b></b>");
			}
			else {
				m_VNTextBox.text += "<b></b>";
			}
			
			isBold = true;
			m_currentWordIndex++;

			m_tagIndex += 3; //size of <b>
		}

		// Closing moves the insert point past the closing tag already written; a closing token
		// with no matching open flag is only skipped.
		if(word == "[/i]") {
			m_tagIndex += isItalized ? 4 : 0; //size of </i>
			isItalized = false;
			m_currentWordIndex++;
		}
		if(word == "[/b]") {
			m_tagIndex += isBold ? 4 : 0; //size of </b>
			isBold = false;
			m_currentWordIndex++;
		}
	}

	/// <summary>
	/// Skips the animation by rebuilding the full formatted text from a fresh split of the given
	/// sentence.
	/// </summary>
	public void FinishText(string sentence) {
		StopCoroutine("TextScroller");
		m_currentWordIndex = 0;
		words = sentence.Split(' ');
		m_sentenceToPrint = string.Empty;
		
		isItalized = false;
		isBold = false;
		m_tagIndex = 0;

		m_VNTextBox.text = GetCurrentSentence();

		FinishSentenceAction.InvokeEvent();
	}

	/// <summary>
	/// Tag tokens become rich-text tags in tempSentence. Wrapping is measured against
	/// tempsentenceToPrint, which holds only words and newlines, in the same hidden Text the
	/// scroller uses.
	/// </summary>
	private string GetCurrentSentence() {
		string tempsentenceToPrint = string.Empty;
		string tempText = m_VNTextBox.text;

		string tempSentence = string.Empty;

		for(int i = 0; i < words.Length; i++) {
			bool isExcess = false;
			// After a tag, the index steps to the following word so that word is handled in this
			// same iteration.
			if(words[i] == "[i]") {
				tempSentence += "<i>";
				i++;
			}
			else if(words[i] == "[/i]") {
				tempSentence += "</i>";
				i++;
			}
			else if(words[i] == "[b]") {
				tempSentence += "<b>";
				i++;
			}
			else if(words[i] == "[/b]") {
				tempSentence += "</b>";
				i++;
			}

			if(i < words.Length) {
				if(words[i] != "[b]" && words[i] != "[i]"
					&& words[i] != "[/b]" && words[i] != "[/i]") {
					//print word from last word	
					//test word first
					m_VNTextBoxTemporary.text = tempsentenceToPrint + words[i] + " ";
					//check if should make newline
					if(LayoutUtility.GetPreferredWidth(m_VNTextBoxTemporary.rectTransform) > m_sentenceTextboxWidth) {
						isExcess = true;
					}					

					if(isExcess) {
						tempSentence += "\n";
						tempsentenceToPrint += "\n";
					}
					tempSentence += words[i];
					tempSentence += " ";
					tempsentenceToPrint += words[i];
					tempsentenceToPrint += " ";
				}
				else {
					// If that next word is itself a tag, this step back lets the loop's increment
					// land on it, e.g. "[b] [i] hi" emits "<b>", then "<i>", then "hi ".
					i--;
				}
			}
		}
		m_VNTextBox.text = tempText; //set back 
		return tempSentence;
	}

	public void QuestionPopup(Dictionary<string, List<string>> choices, string question, bool isLoad = false) {
		// The prefab instance is kept in m_VNQuestionCanvas, and its ShowChoices coroutine runs on
		// this component.
		Object questionCanvasPrefab = Resources.Load("UILayers/QuestionCanvas");

		m_VNQuestionCanvas = Instantiate(questionCanvasPrefab) as GameObject;
		if(m_VNQuestionCanvas) {
			StartCoroutine(m_VNQuestionCanvas.GetComponent<QuestionTrial>().ShowChoices(choices, isLoad, question));
		}
	}

	public bool isQuestionPopupExisting() {
		bool hasQuestion = false;
		// Unity's overloaded null check also reports a destroyed canvas as absent.
		if(m_VNQuestionCanvas != null) {
			hasQuestion = true;
		}
		return hasQuestion;
	}

	public void DestroySprite(string Key) {
		// The character control tears itself down before its key is dropped; an unknown key only
		// logs.
		if(m_CharDictionary.ContainsKey(Key)) {
			m_CharDictionary[Key].DestroyObject();
			m_CharDictionary.Remove(Key);
		}
		else {
			Debug.Log("Attempting to destroy character that is not existing");
		}
	}

	public void DestroyAllSprite() {
		// Returns early if Init has not created the dictionary.
		if(m_CharDictionary == null) {
			return;
		}
		foreach(KeyValuePair<string,VNCharacterControl> pair in m_CharDictionary) {
			Destroy(m_CharDictionary[pair.Key].gameObject);
		}
		m_CharDictionary.Clear();

		if(m_VNSpriteBG != null) {
			Destroy(m_VNSpriteBG.gameObject);
		}
		m_VNSpriteBG = null;
	}

	public void EmptyText() {
		m_VNTextBox.text = string.Empty;
		m_VNNameTag.text = string.Empty;
	}

	/// <summary>
	/// When m_CharPortrait has an emotion for the name, loads
	/// Portraits/&lt;name&gt;/&lt;emotion&gt; and makes it opaque; otherwise clears it and makes it
	/// transparent. An unknown name logs, leaves the portrait as it was, and still sets the tag.
	/// </summary>
	public void ChangeName(string VNName) {
		// Returns early when the tag already shows this GameObject's own name in upper case.
		if(this.name.ToUpper() == m_VNNameTag.text) {
			return;
		}

		m_currentSpeaker = VNName;

		if(VNScriptNames.names.ContainsKey(VNName) == false) {
			D.Error("ERROR: CHARACTER NAME DOES NOT EXIST PLEASE CHECK");
		}
		else {
			if(m_CharPortrait.Count != 0 && m_CharPortrait.ContainsKey(VNName) == true) {
				m_portraitName = VNName;
				m_VNPortrait.sprite = Resources.Load("Portraits/" + VNName + "/" + m_CharPortrait[VNName], typeof(Sprite)) as Sprite;
				Color temp = m_VNPortrait.color;
				temp.a = 1;
				m_VNPortrait.color = temp;
			}
			else {
				m_VNPortrait.sprite = null;
				Color temp = m_VNPortrait.color;
				temp.a = 0; //make invisible
				m_VNPortrait.color = temp;
			}
		}

		if(VNName == "None") {
			m_VNNameTag.text = string.Empty;
		}
		else {
			m_VNNameTag.text = VNName.ToUpper();
		}
	}

	public void BGChange(string BGName, float size = 1) {
		// The old background is destroyed before the lookup, so a missing prefab leaves none
		// shown.
		if(m_VNSpriteBG != null) {
			Destroy(m_VNSpriteBG.gameObject);
		}	

		var go = Resources.Load("BackgroundPrefab/" + BGName);
		if(go == null) {
			Debug.LogError("Unable to Find background with name: " + BGName);
			return;
		}
		GameObject VNBackground = Instantiate(go) as GameObject;
		m_VNSpriteBG = VNBackground.GetComponent<VNBackgroundControl>();
		if(m_VNSpriteBG == null) {
			m_VNSpriteBG = VNBackground.AddComponent<VNBackgroundControl>();
		}

		m_VNSpriteBG.Init(BGName, size);
	}

	public void BGMove(Vector2 pos, float speed, BELRENEXAction action) {
		if(m_VNSpriteBG == null) {
			Debug.LogError("ERORR: trying to move bg but there is no existing bg");
			return;
		}
		m_VNSpriteBG.Move(pos, speed, action);
	}

	public void BGScale(float size, float speed, BELRENEXAction action) {
		if(m_VNSpriteBG == null) {
			Debug.LogError("ERORR: trying to scale bg but there is no existing bg");
			return;
		}
		m_VNSpriteBG.Scale(size, speed, action);
	}

	public void BGAction(int actionNum) {
		if(m_VNSpriteBG == null) {
			Debug.LogError("ERORR: trying to invoke bg action but there is no existing bg");
			return;
		}

		// Calls the background method named by number through MonoBehaviour.Invoke, e.g. 2 runs
		// action_2.
		m_VNSpriteBG.Invoke("action_" + actionNum, 0);

	}

	public VNCharacterControl CharAdd(string Key, float pos = 0, float size = 0) {
		var go = Resources.Load("CharacterPrefab/" + Key);
		if(go == null) {
			Debug.LogError("Unable to Find character with name: " + Key);
			return null;
		}

		// Percent inputs become ratios, e.g. pos 50 and size 50 give 0.5 and 1.0. The default size
		// of 0 gives ratio 0.
		float posRatio = Mathf.Clamp(pos, -100, 100) * 0.01f; //limit to -100 - 100
		float sizeRatio = Mathf.Clamp(size, 0, 100) * 0.02f; //limit to 0.0 - 2.0

		GameObject VNChar = Instantiate(go) as GameObject;
		VNCharacterControl charControl = VNChar.GetComponent<VNCharacterControl>();

		charControl.Init(Key, posRatio, sizeRatio);

		// Dictionary.Add throws for a key that already exists, after the new object is already
		// instantiated.
		m_CharDictionary.Add(Key, charControl);

		return charControl;
	}

	public void CharMove(string Key, float speed, int pos) {
		if(!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null) {
			D.Error("ERROR TRYING TO MOVE CHAR THAT DOES NOT EXIST: " + Key);
			return;
		}

		// Speed is clamped to 0..1, while position is converted as in CharAdd.
		float speedClamped = Mathf.Clamp(speed, 0, 1);
		float posRatio = Mathf.Clamp(pos, -100, 100) *0.01f;
		m_CharDictionary[Key].Move(speedClamped, posRatio);
	}

	public void CharScale(string Key, float size, float speed) {
		if(!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null) {
			D.Error("ERROR TRYING TO SCALE CHAR THAT DOES NOT EXIST: " + Key);
			return;
		}

		// Size is converted as in CharAdd, and speed is passed unclamped.
		float sizeRatio = Mathf.Clamp(size, 0, 100) * 0.02f; //limit to 0.0 - 2.0
		m_CharDictionary[Key].Scale(sizeRatio, speed);
	}

	public void CharEmote(string Key, string emotion, int faceEmotion) {
		if(!m_CharDictionary.ContainsKey(Key) || m_CharDictionary[Key] == null) {
			D.Error("ERROR TRYING TO CHANG CHAR EMOTION THAT DOES NOT EXIST: " + Key);
			return;
		}
		m_CharDictionary[Key].ChangeEmotion(emotion, faceEmotion);
	}


	/// <summary>
	/// Records which portrait emotion each speaker uses, for ChangeName to read. Key "None" wipes
	/// every entry instead.
	/// </summary>
	public void PortraitChange(string Key, string emotion) {
		if(Key == "None") {
			m_CharPortrait.Clear();
			return;
		}
		if(m_CharPortrait.ContainsKey(Key)) {
			m_CharPortrait[Key] = emotion;
		}
		else {
			m_CharPortrait.Add(Key, emotion);
		}
	}

	public void UIDisable() {
		// The text box's state alone decides whether both objects are toggled.
		if(m_VNWholeTextBox.activeSelf) {
			m_VNWholeTextBox.SetActive(false);
			m_VNButtonCanvas.SetActive(false);
		}
	}

	public void UIEnable() {
		if(!m_VNWholeTextBox.activeSelf) {
			m_VNWholeTextBox.SetActive(true);
			m_VNButtonCanvas.SetActive(true);
		}
	}

	

	public void Backlog() {
		Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
		Service.Get<PopupService>().ShowBackLogCanvas();

	}

	#region SAVING AND LOADING
	/// <summary>
	/// Snapshots the speaker, background (left out when none), characters, the box text as shown
	/// (tags and any partly typed text included) and portrait data.
	/// </summary>
	public Dictionary<string, object> ToDict() {
		Dictionary<string, object> saveData = new Dictionary<string, object>();

		saveData.Add("VNName", m_currentSpeaker);
		if(m_VNSpriteBG != null) {
			saveData.Add("VNBg", m_VNSpriteBG.ToDict());
		}
		
		saveData.Add("VNCharacter", charDict() );
		saveData.Add("VNText", m_VNTextBox.text);
		saveData.Add("VNPortrait", portDict());
		

		return saveData;
	}

	Dictionary<string, object> charDict() {
		Dictionary<string, object> charInfo = new Dictionary<string, object>();
		foreach(KeyValuePair<string, VNCharacterControl> pair in m_CharDictionary) {
			// Entries that are null or destroyed are skipped.
			if(pair.Value != null) {
				charInfo.Add(pair.Key, m_CharDictionary[pair.Key].ToDict());
			}
		}
		return charInfo;
	}

	Dictionary<string, object> portDict() {
		Dictionary<string, object> charPortInfo = new Dictionary<string, object>();

		Dictionary<string, object> dictOfChar = new Dictionary<string, object>();

		foreach(KeyValuePair<string, string> pair in m_CharPortrait) {
			dictOfChar.Add(pair.Key, pair.Value);
		}
		charPortInfo.Add("portraitDictionary", dictOfChar);

		//store info of portraitName
		if(m_VNPortrait.sprite != null) {
			charPortInfo.Add("portraitName", m_portraitName);
			// The loaded sprite's asset name is stored as the emotion, so FromDict can reload
			// Portraits/<portraitName>/<emotion>; null marks no portrait.
			charPortInfo.Add("portraitEmotion", m_VNPortrait.sprite.name);
		}
		else {
			charPortInfo.Add("portraitName", string.Empty);
			charPortInfo.Add("portraitEmotion", null);
		}
		

		return charPortInfo;
	}

	/// <summary>
	/// Rebuilds in order: speaker, background, characters through CharAdd, text through FinishText
	/// (which fires FinishSentenceAction), then portraits. Characters and portrait entries are
	/// added rather than replaced, so keys already present make Dictionary.Add throw.
	/// </summary>
	public void FromDict(DictionaryExtended info) {
		//use parameter to set
		m_currentSpeaker = info.Get<string>("VNName");
		// This runs before m_CharPortrait is refilled, so the portrait is set again explicitly at
		// the end.
		ChangeName(m_currentSpeaker);
		

		Dictionary<string, object> tempBGInfo = info.Get<Dictionary<string, object>>("VNBg");
		// ToDict leaves "VNBg" out when no background existed, and then none is restored.
		if(tempBGInfo != null) {
			string bgName = tempBGInfo["BGName"].ToString(); //if not in  dictionary in constructorial a problem exists
			BGChange(bgName, 1f);
			if(m_VNSpriteBG != null) {
				m_VNSpriteBG.FromDict(new DictionaryExtended(tempBGInfo));
			}
		}
		
		Dictionary<string, object> charInfo = new Dictionary<string, object>();
		charInfo = info.Get<Dictionary<string, object>>("VNCharacter");
		
		foreach(KeyValuePair<string, object> pair in charInfo) {
			CharAdd(pair.Key).FromDict(new DictionaryExtended((Dictionary<string, object>) pair.Value));
		}
		
		m_currentSentence = info.Get<string>("VNText");
		// The saved text, tags included, is split on spaces again and re-wrapped.
		FinishText(m_currentSentence);


		Dictionary<string, object> portInfo = new Dictionary<string, object>();
		portInfo = info.Get<Dictionary<string, object>>("VNPortrait");
		Dictionary<string, object> charPort = new Dictionary<string, object>();
		charPort = (Dictionary<string, object>) portInfo["portraitDictionary"];
		foreach(KeyValuePair<string, object> pair in charPort) {
			m_CharPortrait.Add(pair.Key, (string) pair.Value);
		}

		m_portraitName = (string) portInfo["portraitName"];
		string portEmotion = (string) portInfo["portraitEmotion"];
		if(portEmotion != null) {
			m_VNPortrait.sprite = Resources.Load("Portraits/" + m_portraitName + "/" + portEmotion, typeof(Sprite)) as Sprite;
			Color temp = m_VNPortrait.color;
			temp.a = 1;
			m_VNPortrait.color = temp;
		}
		else {
			//make empty
			m_VNPortrait.sprite = null;
			Color temp = m_VNPortrait.color;
			temp.a = 0; //make invisible
			m_VNPortrait.color = temp;
		}


	}

	public void UILoad() {
		// Restores from the state the game player returns from getVNUIState.
		DictionaryExtended info = new DictionaryExtended(GameUtility.GetGamePlayer().getVNUIState());
		FromDict(info);
	}

	#endregion
}
