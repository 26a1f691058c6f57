/*
 * Runs a visual-novel script. A chapter is deserialized from an XML resource into an array of
 * items, and NextCommandReceived walks that array one index at a time, handing each item's id to
 * handleVNActions for UI, sound, popup or camera calls. A state field gates advancing: items that
 * start an animation or popup leave the manager in TRANSITION or FORCE_TRANSITION until a callback
 * reaches TransitionTaskCompleted, which returns to IDLE and may advance again. An input mode
 * (normal, auto, skip, end) starts coroutines that call NextCommandReceived repeatedly. Condition
 * blocks nest on a stack of booleans, and ToDict/FromDict save and restore the chapter, line,
 * conditions, question popup, backlog and audio.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using UnityExtensions;
using UnityEngine.Analytics;
using ObriTro;

/// <summary>
/// Init must run before the UI manager starts and before a saved game is restored, because it
/// creates the caches, condition stack and backlog dictionary those paths use.
/// </summary>
public class VNManager : MonoBehaviour {
	/// <summary>
	/// Replaced by each loadStage call; its items array is indexed by m_currentStageIndex.
	/// </summary>
	private VNStageData m_currentStageData;

	/// <summary>
	/// Only IDLE lets NextCommandReceived dispatch an item. In TRANSITION a further request
	/// fast-finishes the current action, and in FORCE_TRANSITION requests do nothing until a
	/// completion callback arrives.
	/// </summary>
	[SerializeField] private VNManagerState m_currentState;
	[SerializeField] private VNManagerInputMode m_currentInputMode;
	[SerializeField] private VNUIManager m_uiManager;
	/// <summary>
	/// The most recently dispatched action. handleTransitionSkip and the Auto and Skip buttons read
	/// it, and it is saved as the Action entry.
	/// </summary>
	[SerializeField] private VNActions m_currentAction;

	[SerializeField] private GameObject m_AutoButtonHighlight;
	[SerializeField] private GameObject m_SkipButtonHighlight;

	[SerializeField] private CameraShake m_cameraShakeScript;


	//variable for handling conditions
	private Stack<bool> conditionLevels;
	
	/// <summary>
	/// Remembers the current BGM and looping sound even while skip mode mutes audio, so leaving
	/// skip mode can restart them and saving can record them.
	/// </summary>
	private VNSkipModeCache m_skipModeCache;
	/// <summary>
	/// Keeps the last posted question and its choices, for finishing the text early and for saving.
	/// </summary>
	private VNQuestionCache m_questionCache;
	
	/// <summary>
	/// Chapter number that the next fadeChangeChapter loads. Init, the loaded chapter's NextChapter
	/// and gotochapter items set it.
	/// </summary>
	private int m_nextStageValue;
    
	/// <summary>
	/// Index of the next item to dispatch. handleVNActions increments it after each item, so during
	/// a transition it is one past the running item.
	/// </summary>
	private int m_currentStageIndex;

	/// <summary>
	/// Toggles behind the Auto and Skip buttons. Update sets each back to false on a left click
	/// made while its mode is not active.
	/// </summary>
	private bool AutoModeSwitch;
	private bool SkipModeSwitch;
    
    /// <summary>
    /// Backlog of spoken lines keyed by item index as a string. Say items add to it, question items
    /// and chapter changes clear it, and it is saved under Backlog.
    /// </summary>
    public Dictionary<string, string> m_dialogDict;

    /// <summary>
    /// Set when an item with a transition has an autonext above 9999. The advance then happens when
    /// TransitionTaskCompleted runs, not on a timer.
    /// </summary>
    private bool m_isAutoNextAfterTransition;

	/// <summary>
	/// Seconds spent in IDLE while auto mode is on. Update accumulates it and AutoNextMode advances
	/// once it passes 2.
	/// </summary>
	private float m_idleTime;

	public bool m_isSideBarOn; //Toggle if SideBar  is active or not
	public bool m_isGameOverScreenOn; //Toggle if gameOverScreen  is active or not
    /// <summary>
    /// Read here only by Update. While it is true, Escape and right click do not open the sidebar.
    /// </summary>
    public bool m_isBacklogOn;
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static VNManager Instance;

	/// <summary>
	/// Values match the numeric id of each XML item, which handleVNActions casts straight to this
	/// enum. Renumbering changes how existing chapter files and the saved Action value are read.
	/// </summary>
	private enum VNActions
	{
		name = 0,
		say = 1,
		charadd = 2,
		question = 3,
		choice = 4,
        condition = 5,
        @else = 6,
        conditionend = 7, 
        
        gotochapter = 8,
        
		charmove = 9,
		chardel = 10,

		bgchange = 11,
		fadeout = 12,
		fadein = 13,

		wait = 14,

        playsound=15,
        changebgm=16,
        playsoundloop = 17,
        stopsoundloop = 18,
        charscale = 19,
		charemote = 20,
		portraitchange = 21,
		bgmove = 22,
		bgscale = 23,
		quicktime = 24,
		bgaction = 25,
		gameover = 26,
		checkpoint = 27,
        camerashake = 28
	}


	/// <summary>
	/// Names are also parsed case-insensitively from an item's transition attribute, and the
	/// integer value is saved as CurrentState.
	/// </summary>
	private enum VNManagerState
	{
		IDLE,
		TRANSITION,
        FORCE_TRANSITION
	}


	/// <summary>
	/// END_MODE is entered after the last chapter, and NextCommandReceived returns early while it
	/// is set, so the ending runs only once.
	/// </summary>
	private enum VNManagerInputMode
	{
		NORMAL_MODE,
		SKIP_MODE,
        AUTO_MODE,
        END_MODE
	}



	/// <summary>
	/// Popup input is blocked only in FORCE_TRANSITION. Each real change first releases the block,
	/// then sets it again only for that state, and a call with the current state does nothing.
	/// </summary>
	private void changeState (VNManagerState state)
	{
		if (m_currentState == state)
			return;
		Service.Get<PopupService> ().ForceTransitionBlocking (false);
		switch (state)
		{
		case VNManagerState.FORCE_TRANSITION:
			Service.Get<PopupService> ().ForceTransitionBlocking (true);
			break;
		}
		m_currentState = state;
	}

	/// <summary>
	/// Returns early on an unchanged mode, so coroutines are not started twice. Both button
	/// highlights are cleared before the new mode's highlight is set.
	/// </summary>
	private void changeInputMode (VNManagerInputMode mode)
	{
		if (m_currentInputMode == mode)
			return;

		 m_SkipButtonHighlight.SetActive(false);
		 m_AutoButtonHighlight.SetActive(false);
		
		//IF FROM SKIP MODE PLAY BGM AND LOOP
		if (mode != VNManagerInputMode.SKIP_MODE)
		{
			// Any mode other than skip restarts the cached BGM and looping sound if they are not
			// already playing, undoing the muting that skip mode applies.
			var bgm = m_skipModeCache.getBGM ();
			var loop= m_skipModeCache.getLoopingSound ();
			if (bgm != null && !Service.Get<SoundService> ().isBGMPlaying (bgm.Value))
				Service.Get<SoundService>().playBGM (bgm.Value,1f,1f,128);
			if (loop != null && !Service.Get<SoundService> ().isLoopingSoundPlaying (loop.Value))
				Service.Get<SoundService>().playLoopingSound (loop.Value,1f,1f,128);
		}

		
		switch(mode)
		{
		case VNManagerInputMode.SKIP_MODE:
			m_SkipButtonHighlight.SetActive(true);
			Service.Get<SoundService>().stopBGM();
			Service.Get<SoundService>().stopLoopingSound();
			// Coroutines are started by name so the NORMAL_MODE case can stop them with the same
			// strings; no other case stops them.
			StartCoroutine("AutoSkipMode");
			break;
		case VNManagerInputMode.AUTO_MODE:
			m_AutoButtonHighlight.SetActive(true);
			// Starting above AutoNextMode's threshold of 2 makes the first advance happen on the
			// coroutine's first one-second tick.
			m_idleTime = 10.0f;
			StartCoroutine("AutoNextMode");
			break;
		case VNManagerInputMode.NORMAL_MODE:
			StopCoroutine("AutoNextMode");
			StopCoroutine("AutoSkipMode");
			break;
		}
		m_currentInputMode = mode;
	}
	
	/// <summary>
	/// Chapters are Resources text assets named by number; for example, chapter 2 loads XMLFiles/2.
	/// </summary>
	private bool loadStage(int stage)
	{
		return LoadStageDataIntoMemory ("XMLFiles/"+stage);
	}
	
	/// <summary>
	/// Returns true only when a title popup was shown. The caller then skips its fade and advance,
	/// and the popup's callback to TransitionTaskCompleted takes over. While a saved game loads,
	/// the BGM and title popup are skipped so FromDict can restore them.
	/// </summary>
	private bool LoadStageDataIntoMemory( string fileName )
	{	
		var deserializer = new XmlSerializer(typeof(VNStageData));
		var textAsset = (TextAsset)UnityEngine.Resources.Load( fileName );
		var reader = new StringReader( textAsset.text );
		m_currentStageData = (VNStageData)deserializer.Deserialize( reader );
		// With this set, the end of the chapter leads to its NextChapter unless a gotochapter item
		// overrides it.
		m_nextStageValue= m_currentStageData.NextChapter;
        
        //Set Title Name in GamePlayer Here
        GameUtility.GetGamePlayer().setStageTitle(m_currentStageData.ChapterName);
        
        //Set BG Here
        m_uiManager.BGChange(m_currentStageData.Background,1.0f);
        
        //Play BGM
        if(!GameUtility.GetGamePlayer().isLoadGame)
            changeBGM(m_currentStageData.BGM);
		
        // The fade-out has no callback. FORCE_TRANSITION keeps NextCommandReceived from
        // dispatching until the title popup's callback returns the state to IDLE.
        if ( ! GameUtility.GetGamePlayer().isLoadGame && m_currentStageData.Title != string.Empty )
        {
        	Service.Get<PopupService>().FadeOut(1f,null);
			Service.Get<PopupService> ().ShowTitleTransitionPopup (m_currentStageData.Title, new BELRENEXAction (TransitionTaskCompleted));
			changeState (VNManagerState.FORCE_TRANSITION);
            return true;
        }
        
        return false;
    }
    

    /// <summary>
    /// Resets the caches, condition stack and backlog, then loads chapter stageNumber without the
    /// opening fade, because doFadeOut is false.
    /// </summary>
    public void Init( int stageNumber )
    {
        m_skipModeCache = new VNSkipModeCache();
        m_questionCache = new VNQuestionCache();
		conditionLevels = new Stack<bool> ();
        m_dialogDict = new Dictionary<string, string>();
        
		m_nextStageValue = stageNumber;
		
		this.StartTask (fadeChangeChapter (false));
    }
    
    void Awake()
    {
        // Registers with the game player and sets Instance in Awake, before any Start method runs.
        GameUtility.GetGamePlayer().m_vnManager = this;
        Instance = this;
    }
    
    private void OnEnable()
    {	
        // All three completion events go to TransitionTaskCompleted, which returns the state to
        // IDLE. They are removed in OnDisable, so a disabled manager does not react.
        VNUIManager.FinishSentenceAction+=TransitionTaskCompleted;
        QuestionTrial.finishAction+=TransitionTaskCompleted;
        CameraShake.endShake+=TransitionTaskCompleted;
    }
    
    private void OnDisable()
    {	
        VNUIManager.FinishSentenceAction-=TransitionTaskCompleted;
        QuestionTrial.finishAction-=TransitionTaskCompleted;
        CameraShake.endShake-=TransitionTaskCompleted;
    }
    
    void Start()
    {	
        Init(1);//initialize the vn manager, it is very important that this happens before any of the below calls

        m_uiManager.Init();
        
        // A saved game overrides the chapter-1 load from Init, because FromDict reloads the saved
        // chapter and line.
        if(GameUtility.GetGamePlayer().isLoadGame)
            LoadGame();
    }

	
    /// <summary>
    /// Single entry point for advancing, called by input, the auto and skip coroutines, timers and
    /// completion callbacks. It first cancels any pending TimedAutoNext so that one item's timer
    /// cannot fire into a later item.
    /// </summary>
    public void NextCommandReceived()
    {
		StopCoroutine("TimedAutoNext");

        
		// Past the last item there are three outcomes: a running transition is finished, the next
		// chapter loads while its number is below 3, or else END_MODE is entered once and the end
		// screen is shown. For example, NextChapter 2 loads chapter 2 and NextChapter 3 ends.
		if(m_currentStageIndex > m_currentStageData.items.Length-1 )
		{
            if (m_currentState == VNManagerState.TRANSITION)
			{
                handleTransitionSkip();
			}
			else if(m_nextStageValue<3)
			{
				// Skip mode keeps calling while the chapter changes; the change under way is left to finish.
				if (m_currentState == VNManagerState.FORCE_TRANSITION)
					return;
                // A chapter reached by playing forward is not a load, so its BGM and title popup
                // run.
                GameUtility.GetGamePlayer().isLoadGame = false;
				this.StartTask (fadeChangeChapter ());
			}
            else
            {
                if( m_currentInputMode == VNManagerInputMode.END_MODE)
                    return;
                Debug.LogError("END");
                changeInputMode(VNManagerInputMode.END_MODE);
                Analytics.CustomEvent("end demo", new Dictionary<string, object>());
                Service.Get<SceneService>().EndDemoSceneScreen(true);
            }
        }
        else
        {
            VNItem currentItem = m_currentStageData.items[m_currentStageIndex];
            D.Log("ID: " + currentItem.id + ". Line Number: " + m_currentStageIndex + ". Value: " + currentItem.Value, false);
            // In TRANSITION a request fast-finishes the running action instead of dispatching. The
            // switch below handles only IDLE, so FORCE_TRANSITION does nothing.
            if (m_currentState == VNManagerState.TRANSITION)
            {
                handleTransitionSkip();
                return;
            }

            switch (m_currentState)
            {
                case VNManagerState.IDLE:
                    handleVNActions(currentItem);
                    break;
            }
        }
    }

	    
	    
	/// <summary>
	/// Only say, question and wait can be cut short; other actions run until their own callbacks
	/// arrive. A wait is finished by stopping its coroutine and calling waitFinished directly,
	/// which also advances.
	/// </summary>
	private void handleTransitionSkip ()
	{
        if (m_currentState != VNManagerState.TRANSITION)
				return;
		switch (m_currentAction) 
		{
		case VNActions.say:
			// The index has already moved past the say item, so index - 1 is the line being typed.
			m_uiManager.FinishText(m_currentStageData.items[m_currentStageIndex-1].Value);
			break;
		case VNActions.question:
			m_uiManager.FinishText(m_questionCache.currentQuestion);
			break;
		case VNActions.wait:
			StopCoroutine("waitFunction");
			waitFinished ();
			break;
		}

	}
	
    /// <summary>
    /// Dispatches one item, then decides how to go on. continueAfterwards makes instant items
    /// recurse straight into NextCommandReceived, and autonext schedules a timed advance. toState
    /// starts as the current state (IDLE when called from NextCommandReceived) and is overridden by
    /// the item's transition attribute or by its case.
    /// </summary>
    private void handleVNActions(VNItem currentItem)
    {
		bool continueAfterwards = false;
		bool autoNextEnable = false;
		float autoNextDelay = 0;
		VNManagerState toState = m_currentState;
        m_uiManager.UIEnable();
        m_currentAction = (VNActions)currentItem.id;
        
		// Any nonzero autonext is a delay in seconds. For example, autonext 1.5 advances 1.5
		// seconds after dispatch unless another advance cancels the timer first.
		if (currentItem.autonext != 0.0f)
		{
            Debug.Log(currentItem.autonext);
			autoNextEnable = true;
			autoNextDelay = currentItem.autonext;
		}
		if (currentItem.transition != null && currentItem.transition!=String.Empty)
		{
			// With ignoreCase, lower-case names such as transition or force_transition match the
			// state enum.
			toState = (VNManagerState)Enum.Parse (typeof(VNManagerState), currentItem.transition, true);
			// An autonext above 9999 is a marker, not a delay: no timer starts and the advance
			// waits for TransitionTaskCompleted.
			if (currentItem.autonext > 9999.0f) {
				autoNextEnable = false;
                m_isAutoNextAfterTransition = true;
			}
		}
        switch ( m_currentAction)
        {
        
            case VNActions.name:
                m_uiManager.ChangeName(currentItem.Value);
				continueAfterwards = true;
                break;
           
            case VNActions.say:
                // The backlog stores the line with its [i]/[b] tags converted, prefixed by the
                // speaker unless the name is None.
                if(currentItem.name == "None")
                    m_dialogDict.Add(m_currentStageIndex.ToString(),changeTags(currentItem.Value));
                else
                    m_dialogDict.Add(m_currentStageIndex.ToString(),currentItem.name + " : " +changeTags(currentItem.Value));
				// The state stays in TRANSITION until the UI raises FinishSentenceAction. A click
				// in the meantime completes the text through handleTransitionSkip.
				toState = VNManagerState.TRANSITION;
                m_uiManager.StartSentence(currentItem.Value,currentItem.name);
                break;
            
            case VNActions.charadd:
                m_uiManager.CharAdd(currentItem.Value,currentItem.pos,currentItem.size);
                break;

            case VNActions.question:
                // A question ends auto and skip mode and clears the backlog. parseQuestionChoices
                // consumes the following choice items and leaves the index on the last of them.
                m_dialogDict.Clear();
				changeInputMode(VNManagerInputMode.NORMAL_MODE);
				toState = VNManagerState.FORCE_TRANSITION;
                m_uiManager.StartSentence(currentItem.Value,"None");
                m_uiManager.QuestionPopup(parseQuestionChoices(),currentItem.Value,false);
                m_questionCache.questionPosted( currentItem.Value );
                // Cancels a pending wait so its completion cannot advance past the question.
                StopCoroutine("waitFunction");
                break;
            
            case VNActions.condition:
                // A false condition moves the index to just before the matching else or
                // conditionend, so continuing dispatches that item next.
                handleCondition( currentItem.Value );
                continueAfterwards = true;
                break;
            case VNActions.@else:
                if (conditionLevels.Count == 0)
                    D.Error("ERROR HIT ELSE BEFORE HAVING CONDITION",false);
                // An else reached after a true branch skips the else body up to its conditionend.
                // After a false branch, the else body runs.
                if (conditionLevels.Peek())//if true
                    handleConditionSkip();
                continueAfterwards = true;
                break;

            case VNActions.conditionend:
                if (conditionLevels.Count == 0)
                    D.Error("ERROR HIT END BEFORE HAVING CONDITION", false);
                continueAfterwards = true;
                conditionLevels.Pop();
                break;
                    
            case VNActions.gotochapter:
				toState = VNManagerState.FORCE_TRANSITION;
                GameUtility.GetGamePlayer().isLoadGame = false;
                // The target chapter number comes from the item's Value; the fade coroutine loads
                // that chapter and resets the index.
                m_nextStageValue = int.Parse(currentItem.Value);
				this.StartTask (fadeChangeChapter ());
                break;

			case VNActions.charmove:
				m_uiManager.CharMove(currentItem.Value,currentItem.speed,currentItem.pos) ;
				break;

			case VNActions.chardel:
				m_uiManager.DestroySprite (currentItem.Value);
				break;

			case VNActions.bgchange:
				if(currentItem.fade)
				{
					toState = VNManagerState.FORCE_TRANSITION;
					// A variable1 above zero also switches the BGM to the background name with BGM
					// appended; for example, background Forest plays ForestBGM. fadeBGChange ends
					// with TransitionTaskCompleted(true), which advances.
					this.StartTask(fadeBGChange(currentItem.Value,currentItem.size,int.Parse(currentItem.variable1) <=0 ? false:true));
				}
				else
				{
					m_uiManager.BGChange(currentItem.Value,currentItem.size);
					continueAfterwards = true;
				}
				break;
			
			case VNActions.bgmove:
				// bgmove, bgscale, fadeout and fadein keep the current state and hand their
				// completion to TransitionTaskCompleted.
				m_uiManager.BGMove(new Vector2( currentItem.posX,currentItem.posY) , currentItem.speed ,new BELRENEXAction(TransitionTaskCompleted));
				break;
			
			case VNActions.bgscale:
				m_uiManager.BGScale(currentItem.size, currentItem.speed , new BELRENEXAction(TransitionTaskCompleted));
				break;

			case VNActions.fadeout:
				Service.Get<PopupService>().FadeOut(currentItem.speed,new BELRENEXAction(TransitionTaskCompleted));
				break;

			case VNActions.fadein:
				Service.Get<PopupService>().FadeIn(currentItem.speed,new BELRENEXAction(TransitionTaskCompleted));
				break;

			case VNActions.wait:
				// Value is the wait in seconds. waitFunction then calls
				// TransitionTaskCompleted(true), so the wait advances by itself.
				StartCoroutine("waitFunction", float.Parse(currentItem.Value));
				break;
			
			case VNActions.playsound:
                // With a transition attribute, the sound's completion callback drives the flow. In
                // skip mode the sound is dropped, the after-transition marker is cleared and the
                // state is forced to IDLE.
                if(m_currentInputMode != VNManagerInputMode.SKIP_MODE)
                {
                    if(currentItem.transition == null)
                    {
                        Service.Get<SoundService>().PlayOneShot(currentItem.Value);
                        continueAfterwards = true;
                    }
                    else
                        Service.Get<SoundService>().PlayOneShot(currentItem.Value,new BELRENEXAction(TransitionTaskCompleted));
       
                }
                else
                {
                    m_isAutoNextAfterTransition = false;
                    toState = VNManagerState.IDLE;
                }
				break;
                
            case VNActions.changebgm:
                changeBGM(currentItem);
				continueAfterwards = true;
                break;
                
            case VNActions.playsoundloop:
                if(m_currentInputMode != VNManagerInputMode.SKIP_MODE)
                {
                    Service.Get<SoundService>().playLoopingSound(currentItem.Value);
                    continueAfterwards = true;
                }   
                // The cache is updated even in skip mode, so the loop can be restarted when skip
                // mode ends.
                m_skipModeCache.addLoopingSound(currentItem);
                break;
            case VNActions.stopsoundloop:
                if(m_currentInputMode != VNManagerInputMode.SKIP_MODE)
                {
                    Service.Get<SoundService>().stopLoopingSound();
                    continueAfterwards = true;
                }
                m_skipModeCache.removeLoopingSound();
                break;
            
            case VNActions.charscale:
                m_uiManager.CharScale(currentItem.Value ,currentItem.size , currentItem.speed );
                break;
            
            case VNActions.charemote:
                m_uiManager.CharEmote(currentItem.name , currentItem.Value , int.Parse(currentItem.variable1));
				continueAfterwards = true;
                break;

			case VNActions.portraitchange:
        		m_uiManager.PortraitChange(currentItem.name , currentItem.Value);
				continueAfterwards = true;
        		break;
			
			case VNActions.bgaction:
				m_uiManager.BGAction(int.Parse(currentItem.Value));
				continueAfterwards = true;
				break;

			case VNActions.quicktime:
				// Like a question, a quick-time event ends auto and skip mode and hides the
				// dialogue UI; the popup's callback resumes the script.
				changeInputMode(VNManagerInputMode.NORMAL_MODE);
				toState = VNManagerState.FORCE_TRANSITION;
				m_uiManager.UIDisable();
				m_uiManager.EmptyText();
				Service.Get<PopupService>().ShowQuickTimeEvent(currentItem.Value , currentItem.variable1 , new BELRENEXAction(TransitionTaskCompleted) );
				break;

			case VNActions.gameover:
				changeInputMode(VNManagerInputMode.NORMAL_MODE);
				Service.Get<PopupService> ().ShowGameOverCanvas ();

				break;

			case VNActions.checkpoint:
				// Saves at once through the game state manager, then continues to the next item.
				GameUtility.GetGameStateManager().saveData(1000);
				continueAfterwards = true;
				break;
            
            case VNActions.camerashake:
                m_cameraShakeScript.DoShake(currentItem.speed,currentItem.size);
				continueAfterwards = true;
                break;
        }
		// The index moves past the item only after its case has run, so cases that read
		// m_currentStageIndex see the item itself. The recursion below then dispatches the next
		// item in the same frame.
		changeState (toState);
        m_currentStageIndex++;
		if (continueAfterwards) {
			NextCommandReceived();
		}
		// No timed advance is scheduled in skip mode, because the skip coroutine is already
		// advancing.
		if(m_currentInputMode != VNManagerInputMode.SKIP_MODE)
		{
			if(autoNextEnable)
			{
				StartCoroutine("TimedAutoNext", autoNextDelay);
			}
		}

	}

	/// <summary>
	/// Checks once a second. Update resets m_idleTime to zero whenever the state is not IDLE, so an
	/// advance needs more than two seconds of unbroken IDLE.
	/// </summary>
	public IEnumerator AutoNextMode()
	{
        while (true)
        {
			
			yield return new WaitForSeconds(1.0f);

			if (m_idleTime > 2.0f)
			{
				NextCommandReceived();
			}
        }

		
	}

	/// <summary>
	/// Advances about every 0.01 s. In TRANSITION each call fast-finishes the text, and in
	/// FORCE_TRANSITION the calls do nothing, so popups and fades still pause skipping.
	/// </summary>
	public IEnumerator AutoSkipMode()
	{
		while (true)
		{ 
			yield return new WaitForSeconds(0.01f);
			NextCommandReceived();
			
		}
	}
	
	/// <summary>
	/// Started by name so NextCommandReceived can cancel it.
	/// </summary>
	IEnumerator TimedAutoNext (float time)
	{
		yield return new WaitForSeconds (time);
        Debug.Log("delay time is "+time);
		NextCommandReceived();
	}
	
	/// <summary>
	/// Shared completion handler for UI, popup, sound, shake and wait callbacks. A first argument
	/// of true advances at once; a missing or non-bool argument is swallowed by the catch and
	/// counts as false.
	/// </summary>
	public void TransitionTaskCompleted (params object[] param)
	{
		bool autonext = false;

		try {
			autonext = (bool)param[0];
		} catch {

		}
		changeState (VNManagerState.IDLE);

		if (autonext) {
			NextCommandReceived();
		} else if ( m_isAutoNextAfterTransition) {
			m_isAutoNextAfterTransition = false;
			NextCommandReceived();
		}
	}


	/// <summary>
	/// Reads the run of choice items after the question into a map from each choice's Value to its
	/// variable1 split on underscores; for example, "a_b" becomes ["a","b"]. The scan stops before
	/// the chapter's final item, which is never read as a choice.
	/// </summary>
	private Dictionary<string, List<string>> parseQuestionChoices()
	{
		int startIndex = m_currentStageIndex;
		Dictionary<string,List<string>> convertedChoices = new Dictionary<string, List<string>> ();
		
		m_currentStageIndex++;
		while ( !(m_currentStageIndex >= m_currentStageData.items.Length-1 || (VNActions)m_currentStageData.items[m_currentStageIndex].id != VNActions.choice) )
		{
			List<string> choice = new List<string> (m_currentStageData.items[m_currentStageIndex].variable1.Split ('_'));
			string value = m_currentStageData.items[m_currentStageIndex].Value;
			convertedChoices.Add(value,choice);
			m_currentStageIndex ++;
		}
		// Steps back onto the last item read, so the increment in handleVNActions lands just after
		// the choices.
		m_currentStageIndex--;
		m_questionCache.questionOptions (convertedChoices);
		return convertedChoices;

	}

    /// <summary>
    /// Rewrites space-separated [i], [/i], [b] and [/b] tokens into rich-text tags. After a tag the
    /// loop appends the following word; if that word is itself a tag, i-- hands it back to the
    /// outer loop. For example, "[b] Hi there" becomes "&lt;b&gt;Hi there ": every word keeps a
    /// trailing space and tags get none.
    /// </summary>
    private string changeTags(string dialog)
    {
        string returnValue = string.Empty;
        string[] dialogWords = dialog.Split (' ');

        for (int i = 0; i < dialogWords.Length;i++)
        {
            if(dialogWords[i]== "[i]")
            {
                returnValue += "<i>";
                i++;
            }
            else if(dialogWords[i]== "[/i]")
            {
                returnValue += "</i>";
                i++;
            }
            else if(dialogWords[i]== "[b]")
            {
                returnValue += "<b>";
                i++;
            }
            else if(dialogWords[i]== "[/b]")
            {
                returnValue += "</b>";
                i++;
            }
            
            
            if(i< dialogWords.Length)
            {
                if(dialogWords[i] != "[b]" && dialogWords[i] != "[i]" && dialogWords[i] != "[/b]" && dialogWords[i] != "[/i]")
                {
                    returnValue += dialogWords[i];
                    returnValue += " ";
                }
                else
                {
                    i--;
                }
            }
            
          
        }
        return returnValue;
    }

	/// <summary>
	/// Started by name so handleTransitionSkip and question items can stop it.
	/// </summary>
	IEnumerator waitFunction(float seconds)
	{
		yield return new WaitForSeconds (seconds);
		waitFinished ();

	}

	/// <summary>
	/// Passes true, so finishing a wait always advances, whether it ran out or was skipped.
	/// </summary>
	void waitFinished()
	{
		TransitionTaskCompleted (true);
	}

	/// <summary>
	/// Pushes the evaluated condition as a new nesting level and, when it is false, skips forward.
	/// The level stays on the stack until conditionend pops it, and else reads it with Peek.
	/// </summary>
	void handleCondition(string conditionString)
	{
		
		conditionLevels.Push( GameUtility.parseAndCheckCondition(conditionString) );
		bool  recentCondition = conditionLevels.Peek();
		Debug.Log(recentCondition + " " + conditionLevels.Count);
		if( !recentCondition )//if false
			handleConditionSkip();
	}

	/// <summary>
	/// Swaps the background (and optionally the BGM) between two 0.5 s fades, then completes the
	/// transition with an advance.
	/// </summary>
	IEnumerator fadeBGChange(string BGname,float size, bool autoPlayBGM)
	{
		var fadeComponent = Service.Get<PopupService> ().FadeComponent;
		yield return this.StartTask (fadeComponent.FadeInCoroutine (0.5f)).UntilDone;
		
		m_uiManager.BGChange(BGname,size);
		if(autoPlayBGM)
			changeBGM(BGname + "BGM");
		yield return this.StartTask (fadeComponent.FadeOutCoroutine (0.5f)).UntilDone;

		TransitionTaskCompleted (true);
	}
	
	/// <summary>
	/// Holds FORCE_TRANSITION for the whole change, so advance requests are ignored. Without a
	/// title popup it runs the second fade, returns to IDLE and dispatches the first item, except
	/// while a saved game loads and FromDict sets the line. With a title, the popup's callback
	/// resumes instead.
	/// </summary>
	IEnumerator fadeChangeChapter (bool doFadeOut=true)
	{
		changeState (VNManagerState.FORCE_TRANSITION);
		var fadeComponent = Service.Get<PopupService> ().FadeComponent;
		if(doFadeOut)
			yield return this.StartTask (fadeComponent.FadeInCoroutine (0.5f)).UntilDone;
			
		// Clears sprites, text and backlog and resets the index to 0 before the new items are
		// loaded.
		freePreviousChapterAssets ();
		bool StageHaveTitle = loadStage( m_nextStageValue );
		if(StageHaveTitle == false)
		{
			yield return this.StartTask (fadeComponent.FadeOutCoroutine (0.5f)).UntilDone;
			changeState (VNManagerState.IDLE);
			if(!GameUtility.GetGamePlayer().isLoadGame)
				NextCommandReceived();
		}

	}

	void freePreviousChapterAssets()
	{
		m_uiManager.DestroyAllSprite ();
		m_uiManager.EmptyText ();
        m_dialogDict.Clear();
		m_currentStageIndex = 0;
	}
	
	/// <summary>
	/// Scans past a skipped branch, counting nested conditions on a local stack so that only the
	/// else or conditionend of the same level stops it. The index is left one before that item, so
	/// the caller's increment dispatches it next. If the scan reaches the last item, it returns
	/// with the index there.
	/// </summary>
	private void handleConditionSkip()
	{
		var ifStack = new Stack<bool>();
		while (true)
		{
			m_currentStageIndex++;
            
			if( m_currentStageIndex >= m_currentStageData.items.Length-1)
				return;
            
			var contAction = m_currentStageData.items[m_currentStageIndex];

			// Nested conditions are only counted; their truth is not evaluated while skipping.
			if ((VNActions)contAction.id == VNActions.condition)//IF ADDITIONAL CONDITION PUSH
			ifStack.Push(true);
			else if ((VNActions)contAction.id == VNActions.@else)
			{
				// An else stops the scan only at the same level; nested else items are passed
				// over.
				if (ifStack.Count == 0)
				{
					m_currentStageIndex--;
					break;
				}
			}
			else if ((VNActions)contAction.id == VNActions.conditionend)
			{
				if (ifStack.Count == 0)
				{
					m_currentStageIndex--;
					break;
				}
				ifStack.Pop();
			}
		}
	}
    
    /// <summary>
    /// Wraps a bare name in an item so both callers share the skip-mode and cache handling.
    /// </summary>
    void changeBGM(string name)
	{
        VNItem newItem = new VNItem();
        newItem.Value = name;
		changeBGM(newItem);
	}

    /// <summary>
    /// The name None stops the BGM. In skip mode nothing plays, but the cache still records the
    /// latest BGM (null for None) for leaving skip mode and for saving.
    /// </summary>
    void changeBGM(VNItem bgmItem)
    {
        bool play =  true;

        if(bgmItem.Value == "None")
			play = false;
        if(m_currentInputMode != VNManagerInputMode.SKIP_MODE)
        {
            if(play == true)
                Service.Get<SoundService>().playBGM(bgmItem.Value,1f,1f,128);
            else
                Service.Get<SoundService>().stopBGM();
        } 

		if (play == true)
            m_skipModeCache.changeBGM(bgmItem);
        else
			m_skipModeCache.changeBGM(null);
    }

	/// <summary>
	/// Ignored during a question or while skip mode is on; otherwise switches between auto and
	/// normal mode.
	/// </summary>
	public void AutoMode ()
	{
		Service.Get<SoundService> ().PlayOneShot ("MouseButtonClick");

		if ( m_currentAction != VNActions.question && m_currentInputMode != VNManagerInputMode.SKIP_MODE )
		{
			AutoModeSwitch = !AutoModeSwitch;
			if (AutoModeSwitch) 
				changeInputMode (VNManagerInputMode.AUTO_MODE);
			else 
				changeInputMode (VNManagerInputMode.NORMAL_MODE);
			
		} 
	}

	/// <summary>
	/// Ignored during a question or while auto mode is on; otherwise switches between skip and
	/// normal mode.
	/// </summary>
	public void SkipMode ()
	{
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");

		if (m_currentAction != VNActions.question &&  m_currentInputMode != VNManagerInputMode.AUTO_MODE)
		{
			SkipModeSwitch = !SkipModeSwitch;
			
			if (SkipModeSwitch) 
				changeInputMode (VNManagerInputMode.SKIP_MODE);
			else 
				changeInputMode (VNManagerInputMode.NORMAL_MODE);
			
		} 
	}
	
	/// <summary>
	/// param[0] must be the slot number as a boxed int.
	/// </summary>
	public void SaveGamePrintScreen(params object[] param)
    {
        int slotID = ((int)param[0]);
		this.StartTask (SaveGamePrintScreenSequence(slotID));
    }

	/// <summary>
	/// Closes popups and waits for the end of the frame before capturing, so the screenshot shows
	/// the scene without them. The file goes into a PrintScreenImage folder under
	/// persistentDataPath, named save_slot_ plus the slot number.
	/// </summary>
	IEnumerator SaveGamePrintScreenSequence(int id)
	{
		Service.Get<PopupService>().CloseAllPopups();
		m_isSideBarOn = false;
		yield return new WaitForEndOfFrame();
		string dir = Application.persistentDataPath+"\\PrintScreenImage";
		if(!Directory.Exists(dir))
		{
			Directory.CreateDirectory(dir);
		}
		Application.CaptureScreenshot(dir+"\\save_slot_"+id);
	}
	

	//Implementation for Save Game
    public Dictionary<string,object> ToDict ()
	{
		// These keys are the ones FromDict reads. BGM and LoopingSound are left out when the cache
		// holds none, and FromDict stops that audio when the value comes back null or empty.
		var dict = new Dictionary<string, object>();
		
		//CHAPTER . Line <action + desc>
		dict.Add("conditionLevels", conditionLevelsDict ());
		dict.Add("XMLDict" , XMLDict());
		dict.Add("QuestionPopUp", QuestionPopUpDict ());
		int current = (int)m_currentState;
		dict.Add("CurrentState" , current);
        dict.Add("Backlog", Backlog());
        var tempBGM = m_skipModeCache.getBGM();
        var tempLoopingSound = m_skipModeCache.getLoopingSound();
        if(tempBGM != null)
        dict.Add("BGM", tempBGM.Value);
        if( tempLoopingSound != null)
        dict.Add("LoopingSound",  m_skipModeCache.getLoopingSound().Value);
        return dict;
	}
	
	
	/// <summary>
	/// Stack.ToArray lists the top first, so CL0 is the innermost level. For example, an outer true
	/// with an inner false saves CL0=false and CL1=true.
	/// </summary>
	Dictionary<string, object> conditionLevelsDict ()
	{
		Dictionary <string,object > tempDict = new Dictionary< string, object>();
		if (conditionLevels.Count != 0)
		{
			var conditionArray = conditionLevels.ToArray ();
			for (int i = 0 ; i < conditionArray.Length ; i ++ )
			{
				tempDict.Add("CL"+i, conditionArray[i]);
			}
		}
		return tempDict;
	}
	
	/// <summary>
	/// Line is the index of the next item to dispatch, and Action is the last dispatched action.
	/// </summary>
	Dictionary< string , object > XMLDict()
	{
		var XMLDict = new Dictionary<string,object>();
		XMLDict.Add("Chapter", m_currentStageData.Chapter);
		XMLDict.Add("Line", m_currentStageIndex);
		int actionVal = (int)m_currentAction;
		XMLDict.Add("Action", actionVal);
		
		return XMLDict;
	}

	/// <summary>
	/// A question is recorded only while its popup exists, so an answered question is not restored.
	/// </summary>
	Dictionary<string, object>  QuestionPopUpDict ()
	{
		var tempDict = new Dictionary<string, object> ();
		bool popUpActive = m_uiManager.isQuestionPopupExisting ();
		if (popUpActive)
		{
			tempDict.Add ("Question", m_questionCache.currentQuestion);
			tempDict.Add ("Choices", m_questionCache.convertedChoices);
		}

		return tempDict;
	}
    
    Dictionary<string,object> Backlog ()
    {
        var tempDict = new Dictionary<string, object>();

		foreach(var kvp in m_dialogDict)
		{
			tempDict.Add(kvp.Key, kvp.Value);
			
		}
        return tempDict;
    }

	/// <summary>
	/// Pushing from CL(count-1) down to CL0 leaves CL0 on top, which rebuilds the stack in its
	/// saved order.
	/// </summary>
	public void FromDict (DictionaryExtended info)
	{
		conditionLevels.Clear ();
		var conditionDict = new Dictionary<string,object>();
		conditionDict = info.Get<Dictionary<string,object>> ("conditionLevels");
		int count = conditionDict.Count;
		
		for (int i = count-1 ; i >= 0 ; i--)
		{
			conditionLevels.Push((bool) conditionDict["CL"+i]);
		}
		var XMLDict = new Dictionary<string,object> ();
		XMLDict = info.Get<Dictionary<string,object>> ("XMLDict");
		// The chapter number is stored only to be passed to loadStage, which replaces the data
		// with that chapter. The line and action are set after the load.
		m_currentStageData.Chapter = (int) XMLDict["Chapter"];
		loadStage (m_currentStageData.Chapter);
		m_currentStageIndex = (int) XMLDict["Line"];
		int actionVal = (int)XMLDict["Action"];
		m_currentAction = (VNActions)actionVal;

		//CHECK IF THERE ARE QUESTION POPUPS
		var questionDict = new Dictionary<string,object>();
		questionDict = info.Get<Dictionary<string,object>>("QuestionPopUp");
		// Each saved choice value is read as a string and split on underscores into the list that
		// parseQuestionChoices builds.
		if (questionDict.Count != 0)//if question popup existis
		{
			var choicesDict = (Dictionary<string,object>) questionDict["Choices"];
			var choices = new Dictionary<string,List<string>>();
			foreach ( var kvp in choicesDict )
			{
				var choiceVals = kvp.Value as string ; 
				var choiceValsList = choiceVals.Split('_').ToList();
				choices.Add(kvp.Key , choiceValsList );
			}
			m_questionCache.questionPosted((string) questionDict["Question"]);
			m_questionCache.questionOptions(choices);
			m_uiManager.QuestionPopup(choices ,m_questionCache.currentQuestion,true);
		}
		else
		{
			//JUST IN CASE THERE WAS A QUESTION BEFORE THE SAVE, DESTROY.
			Destroy(GameObject.Find("QuestionCanvas(Clone)"));
		}

		int state = info.Get<int>("CurrentState");
		
        var backlogDict = new Dictionary<string,object>();
		backlogDict = info.Get<Dictionary<string,object>>("Backlog");
		foreach ( var kvp in backlogDict )
		{
			var backlogLine = kvp.Value as string ; 
			m_dialogDict.Add(kvp.Key , backlogLine );
		}

		string loadedBGM = info.Get<string>("BGM");
		string loadedLoop= info.Get<string>("LoopingSound");
		// The BGM goes through changeBGM so the skip cache is refilled; the looping sound is
		// played and cached directly.
		if (loadedBGM != null && loadedBGM!=string.Empty)
			changeBGM (loadedBGM);
		else
			Service.Get<SoundService>().stopBGM();

		if (loadedLoop != null && loadedLoop!=string.Empty)
		{
			Service.Get<SoundService>().playLoopingSound(loadedLoop,1f,1f,128);
			var newItem = new VNItem();
			newItem.Value = loadedLoop;
			m_skipModeCache.addLoopingSound( newItem );
		}
		else
			Service.Get<SoundService>().stopLoopingSound();
	}

	/// <summary>
	/// Opens the sidebar from its button. It leaves auto or skip mode and, if a line is typing or a
	/// wait is running, finishes it at once.
	/// </summary>
	public void MenuSideBar ()
	{
		Service.Get<SoundService> ().PlayOneShot ("MouseButtonClick");
		Service.Get<PopupService>().ShowSideBarCanvas();
		m_isSideBarOn = true;
		changeInputMode (VNManagerInputMode.NORMAL_MODE);
		if (m_currentState == VNManagerState.TRANSITION) 
		{
			handleTransitionSkip ();
		}

	}

	/// <summary>
	/// Handles per-frame input: idle timing for auto mode, resetting the toggle flags, the sidebar
	/// shortcut, and leaving any mode on a left click.
	/// </summary>
	void Update()
	{
		if( m_currentInputMode == VNManagerInputMode.AUTO_MODE)
        {
            if(m_currentState == VNManagerState.IDLE)
            {
                 m_idleTime += Time.deltaTime;
             } else {
                m_idleTime = 0.0f;
             }
        }

		if (Input.GetMouseButtonDown (0) && m_currentInputMode != VNManagerInputMode.AUTO_MODE && AutoModeSwitch) 
		{
			AutoModeSwitch = false;	
		}
		if (Input.GetMouseButtonDown (0) && m_currentInputMode != VNManagerInputMode.SKIP_MODE && SkipModeSwitch ) 
		{
			SkipModeSwitch = false;	
		}

		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
		{
			// Opens the sidebar only when no sidebar, game-over screen or backlog is showing and
			// no forced transition is running. Otherwise it does the same as MenuSideBar, without
			// the click sound.
			if(!m_isSideBarOn && m_currentState != VNManagerState.FORCE_TRANSITION && !m_isGameOverScreenOn && !m_isBacklogOn)
			{
				Service.Get<PopupService>().ShowSideBarCanvas();
				m_isSideBarOn = true;
				changeInputMode (VNManagerInputMode.NORMAL_MODE);
				if (m_currentState == VNManagerState.TRANSITION) 
				{
					handleTransitionSkip ();
				}
			}
		}
		
		//IF CLICK TURN OFF ANY MODE
		if (Input.GetMouseButtonDown (0)) 
		{
			// Any left click sets the input mode back to NORMAL_MODE, whichever mode was set.
			if(m_currentInputMode != VNManagerInputMode.NORMAL_MODE)
				changeInputMode (VNManagerInputMode.NORMAL_MODE);			
		}
	}

	/// <summary>
	/// Rebuilds state from the game player's saved VN state, then lets the UI manager restore its
	/// own part.
	/// </summary>
	void LoadGame ()
	{
		DictionaryExtended dict = new DictionaryExtended(GameUtility.GetGamePlayer().getVNState());
		FromDict(dict);
		m_uiManager.UILoad ();
	}
	
}
