/*
 * Drives the title screen and is the IGameLoader callback target. Awake plays the splash music
 * and, only on the first load in a session, sets up services, analytics and orientation, then
 * schedules InitGame. InitGame starts a task that runs InitializeGame and calls Configure, which
 * readies the SQLite text database and ends in LoadGame to reveal the menu. Menu handlers disable
 * the buttons while they act, and Escape or a right click re-enables them. A new game may first
 * play a ghost animation whose End event loads the game and enters the VN scene.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using ObriTro;
using UnityExtensions;
using Ionic.Zlib;
using UnityEngine.UI;
using Spine;

public class SceneStarter : MonoBehaviour, IGameLoader {
#region Fields
    private bool _showFBLogin = false;
    private bool _userInitiatedSignIn = false;
    private float m_targetProgress = 0f;
    public bool m_isLoadingDone;
    /// <summary>
    /// In this class it is set only when Awake finds services already loaded; ChandelierEvent plays
    /// sound effects only while it is true.
    /// </summary>
    public bool m_onSplashDone;
    /// <summary>
    /// Guards InitGame, which Awake, OnSplashDone and OnTapAnywhereClicked can all schedule, so
    /// configuration and loading run once per instance.
    /// </summary>
    private bool m_downloadStarted = false;

    public static SceneStarter Instance;
    private MultiDownloader m_downloader = null;
    private int m_downloadTaskCnt = 0;
    private int m_retryCount = 0;

    private SkeletonAnimation m_mainSkeleton;

    [SerializeField] private Button m_startButton;
    [SerializeField] private Button m_loadButton;
    [SerializeField] private Button m_optionsButton;
    [SerializeField] private Button m_galleryButton;
    [SerializeField] private Button m_creditsButton;
    [SerializeField] private Button m_exitButton;
    [SerializeField] private GameObject m_mainMenuBG;

    [SerializeField]
    private SkeletonAnimation m_skeletonAnimation;

    [SerializeField]
    private SkeletonAnimation m_chandelierAnimation;
    /// <summary>
    /// Starts true, is cleared by LoadingFailed when the failing stage was Connect, and is read by
    /// CurrentProgress.
    /// </summary>
    private bool m_isConnectSuccess = true; 
    /// <summary>
    /// Static, so it survives scene reloads: a later visit to this scene skips service setup and
    /// the loading chain in Awake.
    /// </summary>
    public static bool ServicesLoaded;
#endregion

#region Monobehaviour
    private void OnEnable()
    {
        // Paired with the removal in OnDisable so an inactive menu does not keep minimising the
        // app on Android back.
        ADUtilServiceManager.onAndroidBackClicked += OnAndroidBackClicked;
    }

    private void OnDisable()
    {
        ADUtilServiceManager.onAndroidBackClicked -= OnAndroidBackClicked;
    }

    private void Awake()
    {
        // Started before the ServicesLoaded check, so the splash music plays on every Awake, not
        // just the first.
        this.StartTask(PlaySplashSound());
        Instance = this;
        if(ServicesLoaded)
        {
            // On a return visit the splash counts as done, which enables chandelier sound effects,
            // and Awake sets up nothing else.
            m_onSplashDone = true;
            return;
        }
        ServicesLoaded = true;
        GameUtility.InitializeGameServices();
        Service.Get<PopupService>().ShowSplashScreenCanvas(this);
        InitUI();
        AnalyticsManager.Init();
        SetScreenOrientation();
        // Whichever InitGame call gets past its delay first does the work; m_downloadStarted turns
        // the others into no-ops.
        this.StartTask(InitGame());
    }

    void OnSplashDone(object [] param)
    {
        this.StartTask(InitGame());
    }

    void Start()
    {
        m_mainSkeleton = m_mainMenuBG.GetComponent<SkeletonAnimation>();
        Service.Get<SoundService>().playBGM("LetterMainTheme", 1.0f, 1.0f);
        // ChandelierEvent forwards this skeleton's sfx events only once m_onSplashDone is true.
        m_chandelierAnimation.state.Event += ChandelierEvent;
    }
#endregion
 void InitLocalizedText()
 {
 }

#region Localized

    void InitUI()
    {
        SetServer();
        
    }

    void SetServer()
    {
    }

#endregion

    void OnTapAnywhereClicked()
    {
        this.StartTask(InitGame());
    }

    IEnumerator InitGame()
    {
        // The 0.35 second wait comes before the flag check, so every scheduled call waits before
        // finding out whether it has work.
        yield return new WaitForSeconds(.35f);

        if(m_downloadStarted == false)
        {
            m_downloadStarted = true;
            this.StartTask(CheckAndDownloadPrerequiredAssetsCoroutine());
            Configure();
        }
    }

    void StartGameAfterServerSuccess()
    {
        var player = GameUtility.GetGamePlayer();
    }

    void LoadGameSettings()
    {
    }

    void OnDevClicked()
    {
        Configure();
    }

    void OnStageClicked()
    {
        Configure();
    }


    void Configure()
    {
        // The language setting is loaded before the database is configured and its connection
        // tested.
        Service.Get<SqlText>().LoadLanguageSetting();
        Debug.Log("StartScene Configure() called");
        Service.Get<SqlText>().ConfigureDb(GameConstants.SQLITE_DB_FILE_NAME);
        
        try
        {
            Service.Get<SqlText>().CheckDBConnection(LocalizationConstant.START_TEXT);
        }
        catch(SqliteException e)
        {
            D.Warn("Sqlite Exception catched " + e.Message);
            string path = System.IO.Path.Combine(Application.persistentDataPath, GameConstants.SQLITE_DB_FILE_NAME);
            System.IO.File.Delete(path);
            Service.Get<SqlText>().ConfigureDb(GameConstants.SQLITE_DB_FILE_NAME);
        }

        // Reached whether or not the check failed, so the menu is revealed either way.
        LoadGame();
    }

    IEnumerator PlaySplashSound()
    {
        yield return null;
        D.Warn("Playing splash sound");
        Service.Get<SoundService>().playBGM("LetterMainTheme", 1.0f, 1.0f);
    }

    void InitializeGame()
    {
        HttpTask.security_salt = "SECURITY_SALT_PLACEHOLDER";
        HttpTask.e_token = "E_TOKEN_PLACEHOLDER";
        GameLoader.Instance.Configure(this);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GameUtility.GetGameStateManager().m_GB_DEFAULT.publisher_id = "JP";
        AppstoreManager.loadTransactionHistory();
    }

    void LoadGame()
    {
        // Called with 99, unlike the 99999 used when a new game starts.
        GameLoader.Instance.LoadGame(99);
        LoadGameSettings(); 

        m_isLoadingDone = true;
        // Only start, load and options are activated here; gallery, credits and exit are left as
        // they are.
        m_startButton.gameObject.SetActive(true);
        m_loadButton.gameObject.SetActive(true);
        m_optionsButton.gameObject.SetActive(true);

        InitPlayerPrefs();
        Service.Get<SoundService>().LoadSoundSettings();

    }

    /// <summary>
    /// Writes a default only for a missing key, so values the player has changed are kept; for
    /// example, an existing BGMVolume of 0.3 stays 0.3.
    /// </summary>
    void InitPlayerPrefs()
    {
        if (!PlayerPrefs.HasKey("TextSpeed"))
        {
            PlayerPrefs.SetFloat("TextSpeed", 0.9f);
        }
        if (!PlayerPrefs.HasKey("TextSpeedValue"))
        {
            PlayerPrefs.SetFloat("TextSpeedValue", 0.120000035f);
        }
        if (!PlayerPrefs.HasKey("BGMVolume"))
        {
            PlayerPrefs.SetFloat("BGMVolume", 0.75f);
        }
        if (!PlayerPrefs.HasKey("SoundVolume"))
        {
            PlayerPrefs.SetFloat("SoundVolume", 0.75f);
        }
    }

    private IEnumerator CheckAndDownloadPrerequiredAssetsCoroutine()
    {
        InitializeGame();
        yield return null;
    }

    private void SetScreenOrientation()
    {
        // Allows both landscape orientations and rules out portrait while auto-rotating.
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToLandscapeLeft = true;
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

#region Interface requirement

    /// <summary>
    /// Only Fetched_User_Data has an effect: a log line when no Connect-stage failure has cleared
    /// m_isConnectSuccess.
    /// </summary>
    public void CurrentProgress(GameLoadingStatus status)
    {
        Debug.Log("Start Scene........ CurrentProgress called for status code " + status);

        if(status == GameLoadingStatus.Connected_As_Guest)
        {
        }
        else if(status == GameLoadingStatus.Connect)
        {
        }
        else if(status == GameLoadingStatus.Fetched_User_Data)
        {
            if(m_isConnectSuccess)
            {
                D.Warn(" ============== Connect Success =================");
            }

        }
    }

    /// <summary>
    /// Apart from logging, the one lasting effect is clearing m_isConnectSuccess when loading
    /// failed at the Connect stage.
    /// </summary>
    public void LoadingFailed(GameLoadingStatus lastStatus, ResponseStatus status)
    {
        StatusCode errorCode = status.status_no;
        D.Error("Loading Failed Error code = " + errorCode);
        switch (errorCode)
        {
            case StatusCode.GAME_STATE_NOT_LOADED:
            case StatusCode.META_DATA_NOT_LOADED:
            case StatusCode.FORCE_UPDATE:
            case StatusCode.PROMPT_UPDATE:
            case StatusCode.CONNECTION_PROBLEM:
            case StatusCode.UNKNOWN:
            case StatusCode.UNKNOW_ERROR:
            case StatusCode.MAINTANCE_MODE:
                break;
        }

        if(lastStatus == GameLoadingStatus.Connect)
        {
            m_isConnectSuccess = false;
        }
    }

    public IGameState GetGamePlayerHandler()
    {
        Debug.LogError("TEST");
        return new GamePlayerHandler();
    }

    public string GetClientAppKey()
    {
        return "CLIENT_APP_KEY_PLACEHOLDER";
    }

    public string GetLogType()
    {
        return "test-log";
    }

    public System.Type GetGameMetaManager()
    {
        return typeof(MetaManager);
    }

    /// <summary>
    /// Buttons are disabled first so a second click cannot start twice; Update re-enables them on
    /// Escape or a right click. With no NewGameCount key, the first start always plays the ghost
    /// intro. Later starts play it one time in ten and otherwise load and enter the VN scene at
    /// once.
    /// </summary>
    public void StartGame()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        DisableButtons();

        Debug.Log(PlayerPrefs.HasKey("NewGameCount"));
        Analytics.CustomEvent ("startgame", new Dictionary<string, object>{});

        if(!PlayerPrefs.HasKey("NewGameCount"))
        {
            // Handlers are taken off before they are added, so a start after Escape does not stack them.
            m_skeletonAnimation.state.Event -= MainMenuEvent;
            m_skeletonAnimation.state.Event += MainMenuEvent;
            // Only the key's presence is checked, so in this class the stored value 1 is never
            // read or increased.
            PlayerPrefs.SetInt("NewGameCount",1);
            // The ghost clip plays once on track 2 at 1.25 times speed; its End event brings in
            // GhostAnimation_EndNewGame.
            m_mainSkeleton.state.SetAnimation(2,"Ghost 2",false);
            m_mainSkeleton.state.TimeScale = 1.25f;
            m_mainSkeleton.state.End -= GhostAnimation_EndNewGame;
            m_mainSkeleton.state.End += GhostAnimation_EndNewGame;
        }
        else
        {
            System.Random rand = new System.Random();
            // Next(0, 100) returns 0 to 99, so the values 0 to 9 give a 10 percent chance of the
            // intro.
            int chance = rand.Next(0,100);

            if(chance < 10)
            {
                m_skeletonAnimation.state.Event -= MainMenuEvent;
                m_skeletonAnimation.state.Event += MainMenuEvent;
                m_mainSkeleton.state.SetAnimation(2,"Ghost 2",false);
                m_mainSkeleton.state.TimeScale = 1.25f;
                m_mainSkeleton.state.End -= GhostAnimation_EndNewGame;
                m_mainSkeleton.state.End += GhostAnimation_EndNewGame;
            }
            else
            {
                // Same steps as GhostAnimation_EndNewGame, run straight away without the
                // animation.
                GameLoader.Instance.LoadGame(99999);
                GameUtility.GetGamePlayer().isLoadGame = false;
                Service.Get<SceneService>().VNSceneScreen();
            }
            
        }
    }

    /// <summary>
    /// Only events whose string value trims to "sfx" make a sound, and the event's own name picks
    /// the one-shot clip.
    /// </summary>
    void MainMenuEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.String != null && e.String.Trim() == "sfx")
            Service.Get<SoundService>().PlayOneShot(e.Data.Name);
    }

    /// <summary>
    /// Same forwarding as MainMenuEvent, held back until m_onSplashDone is true.
    /// </summary>
    void ChandelierEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if(m_onSplashDone)
        {
            if (e.String != null && e.String.Trim() == "sfx")
                Service.Get<SoundService>().PlayOneShot(e.Data.Name);
        }
    }

    void PlayGhostSound()
    {
        Service.Get<SoundService>().PlayOneShot("GhostFlapOnWindow");
    }

    public void ContinueGame()
    {
        // Plays the ghost clip on track 2 at 1.5 times speed, faster than a new game's 1.25; the
        // End handler takes no action.
        m_mainSkeleton.state.SetAnimation(2,"Ghost 2",false);
        m_mainSkeleton.state.TimeScale = 1.5f;
        m_mainSkeleton.state.End += GhostAnimation_EndContinue;
    }

    /// <summary>
    /// Ignores trackIndex, so an End event from any track of this skeleton triggers the load.
    /// </summary>
    void GhostAnimation_EndNewGame(Spine.AnimationState state,int trackIndex)
    {
        GameLoader.Instance.LoadGame(99999);
        GameUtility.GetGamePlayer().isLoadGame = false;
        Service.Get<SceneService>().VNSceneScreen();     
    }

    void GhostAnimation_EndContinue(Spine.AnimationState state,int trackIndex)
    {

    }

        public void LoadGameScreen()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        DisableButtons();
        // Disables the menu first, like StartGame; Escape or a right click in Update re-enables
        // it.
        Service.Get<PopupService>().ShowSaveLoadCanvas(true);
    }

    public void OptionsScreen()
    {
        // Unlike start and load, options and credits leave the buttons enabled.
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        Service.Get<PopupService>().ShowOptionsCanvas();
    }

    public void CreditsScreen()
    {
        Service.Get<SoundService>().PlayOneShot("MouseButtonClick");
        Service.Get<PopupService>().ShowCreditsCanvas();
    }

    public void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Covers all six menu buttons; EnableButtons reverses exactly this set.
    /// </summary>
    void DisableButtons()
    {
        m_startButton.interactable = false;
        m_loadButton.interactable = false;
        m_galleryButton.interactable = false;
        m_optionsButton.interactable = false;
        m_creditsButton.interactable = false;
        m_exitButton.interactable = false;
    }

    public void EnableButtons()
    {
        m_startButton.interactable = true;
        m_loadButton.interactable = true;
        m_galleryButton.interactable = true;
        m_optionsButton.interactable = true;
        m_creditsButton.interactable = true;
        m_exitButton.interactable = true;
    }

    public void ShowPopup(StatusCode code)
    {
        Debug.Log("StartScene ShowPopup called and Error code is " + code);
        switch(code)
        {
            case StatusCode.PLAYING_FROM_OTHER_DEVICE:
                break;
            case StatusCode.SOCIAL_ALREADY_BOUND:
                break;
            case StatusCode.FORCE_UPDATE:
                break;
            case StatusCode.GAME_STATE_RESET:
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// When status is None and every step has finished, for example 4 of 4 or even 0 of 0, the game
    /// is loaded with 99 and settings are reloaded; the switch below has no effect.
    /// </summary>
    public void GameInitializingProgress(GameLoadingStatus status, int completedCount, int totalCount)
    {
        Debug.Log("Start Scene GameInitializingProgress Current Count = " + completedCount + " Total Count = " + totalCount);

        if(status == GameLoadingStatus.None && completedCount == totalCount)
        {
            GameLoader.Instance.LoadGame(99);
            LoadGameSettings();
        }

        switch (status)
        {
            case GameLoadingStatus.None:
            case GameLoadingStatus.Configured:
                break;
            case GameLoadingStatus.GetTime:
                break;
            case GameLoadingStatus.Login:
                break;
            case GameLoadingStatus.Connect:
                break;
        }
    }

    public void EnterMainScene()
    {
        Service.Get<SceneService>().EnterMainScreen();
    }

    void OnDestroy()
    {
    }

    public void RestoreMetaFiles()
    {
        GameLoader.Instance.retry();
    }

    public void OnAndroidBackClicked()
    {
        // Back minimises the app instead of quitting it.
        ADUtilServiceManager.MinimizeApp();
    }

    void Update()
    {
        // Escape works at any time, but a right click works only while the start button is
        // disabled, that is, after a menu action.
        if(Input.GetKeyDown(KeyCode.Escape) || (Input.GetMouseButtonDown(1) && m_startButton.interactable == false))
        {
            Service.Get<PopupService>().CloseAllPopups();
            EnableButtons();
        }
    }

#endregion

}
