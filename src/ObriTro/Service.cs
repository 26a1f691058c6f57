/*
 * Keeps one persistent Unity object that hosts every service component and receives app lifecycle
 * events. Init, or any Add, Get or Remove call, creates that object on demand by finding an
 * existing Service in the scene or spawning one. Services are added to it as components, one per
 * type, and tracked in a static map keyed by type. While running, it forwards the Android back and
 * menu keys to ADUtilServiceManager and saves the log every minute, on pause and on quit. After
 * quit, the map is cleared, the object is destroyed, and further creation throws unless debug is
 * on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

	namespace ObriTro {

public class Service : MonoBehaviour {
	protected static Service s_instance = null;
	private static GameObject s_gameObject = null;	
	private static bool s_appQuitting = false;
	public static bool s_debug = false;
	private static Dictionary<Type, object> s_serviceMap = new Dictionary<Type, object>();	
	private float m_tLastLogSave;
	private NotificationHandler m_notification;
	
	private static void MakeAlive() {
		// The quit flag stops a respawn that would leave a new Service object in the scene being
		// torn down; s_debug bypasses this check.
		if (s_appQuitting && !s_debug) {
			Debug.LogError("Service.MakeAlive cannot be called durring application termination since it will cause Service game-object to leak into the current scene.");
			throw new InvalidOperationException();
		}else if(s_instance == null) {
			s_instance = FindObjectOfType(typeof(Service)) as Service;
			if(s_instance == null) {
				Debug.LogError("service spawning");
				s_gameObject = new GameObject("Service");
				s_instance = s_gameObject.AddComponent<Service>();
			}
			else {
				s_gameObject = s_instance.gameObject;
			}
		}
	}
	
	void Awake() {
		m_notification = new NotificationHandler();
		// Survives scene loads, so the components held in the service map stay valid.
		DontDestroyOnLoad(this);
		gameObject.AddComponent<AudioListener>();
		m_tLastLogSave = Time.time;
	}
	
	void OnApplicationPause( bool paused ) {
		if(paused)
		{
			if(m_notification != null)
			{
				m_notification.ReschedAllLocalNotifications();
			}
			D.SaveLog();
		}
		
	}
	
	void OnApplicationQuit() {
		if(m_notification != null)
		{
			m_notification.ReschedAllLocalNotifications();		
		}
		D.SaveLog();
		
		s_serviceMap.Clear();		
		Destroy(s_gameObject);
		s_appQuitting = true;
	}
	    void Update()
    {
		// check back key when app on android mode
		    KeyCode back = KeyCode.Escape;
		KeyCode menu = KeyCode.Menu;
        if (Input.GetKeyDown(back))
        {
			Service.Get<ADUtilServiceManager>().OnAndroidBackClicked();

        }
		else if(Input.GetKeyDown(menu))
		{
			Service.Get<ADUtilServiceManager>().OnAndroidMenuClicked();
		}

		// Example: if the last save was at 10 s, the next one happens on the first frame after 70
		// s.
		if (Time.time > m_tLastLogSave + 60.0f) {
			D.SaveLog();
			m_tLastLogSave = Time.time;
		}
    }	

    public static void Init()
    {
        if (null != s_instance)
        {
            return;
        }
        
        MakeAlive();
        
        Add<SceneService>();
        Add<LocalizationService>();

        Application.targetFrameRate = 30;
    }
	
    public static bool isAlive
    {
        get { return s_instance != null; }
    }
    /// <summary>
    /// Adds the service first if it is missing, then looks it up by its exact type.
    /// </summary>
    static public T Get<T>() where T : CSingleton
    {
        Add<T>();
        return s_serviceMap[typeof(T)] as T;
    }
	
   /// <summary>
   /// Destroys the component and drops its map entry; does nothing if the type was never added.
   /// </summary>
   static public void Remove<T>() where T : CSingleton
	{
		if(!isAlive) {
			Init();
		}
		
		if (s_serviceMap.ContainsKey(typeof(T))) {
			
			object instance = s_serviceMap[typeof(T)];
		
	        Destroy(instance as T);
			s_serviceMap.Remove(typeof(T));
		}
	}   
	
    static public void Add<T>() where T : CSingleton
    {
		if(!isAlive) {
			Init();
		}
		
		if (s_serviceMap.ContainsKey (typeof(T)) == false) {
			T s = s_gameObject.AddComponent<T> ();
			s_serviceMap.Add (typeof(T), s);
		}
    }
}
}
