/*
 * Wraps ADTwitterBinding with static entry points and turns single-string callbacks into static C#
 * events. Awake names the hosting GameObject after this class's type and keeps it across scene
 * loads, so it keeps a fixed, known name. The public instance methods with one string parameter
 * are the callbacks: each raises its matching event, passing the error or result string on or
 * dropping an unused argument. Because the events are static, subscribers stay attached even if
 * the component is replaced.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ADTwitterServiceManager : MonoBehaviour
{	
	// Delegates that represent events
	public delegate void ADTwitterServiceStringEventHandler (string result);
	public delegate void ADTwitterServiceObjectEventHandler (object result);
	public delegate void ADTwitterServiceErrorEventHandler (string error);
	/// <summary>
	/// Despite its name, this handler receives the raw results string from
	/// twitterHomeTimelineDidFinish, not a parsed list.
	/// </summary>
	public delegate void ADTwitterServiceArrayListEventHandler (string result);		
	public delegate void ADTwitterServiceEventHandler();	
	
	// Constants
	public static string TWITTER_CONSUMER_KEY = "<YOUR_TWITTER_CONSUMER_KEY>"; 
 	/// <summary>
 	/// Login passes these two static values to ADTwitterBinding.Init on every call, while Init
 	/// accepts explicit ones.
 	/// </summary>
 	public static string TWITTER_CONSUMER_SECRET = "<YOUR_TWITTER_CONSUMER_SECRET>";
	
	// Twitter events
    public static event ADTwitterServiceEventHandler twitterLogin;
	public static event  ADTwitterServiceErrorEventHandler twitterLoginFailed;
	public static event ADTwitterServiceEventHandler twitterPost;
	public static event ADTwitterServiceErrorEventHandler twitterPostFailed;
	public static event ADTwitterServiceArrayListEventHandler twitterHomeTimelineReceived;
	public static event ADTwitterServiceErrorEventHandler twitterHomeTimelineFailed;
	
	void Awake()
	{
		// GetType().ToString() yields "ADTwitterServiceManager" here, because the class has no
		// namespace.
		gameObject.name = this.GetType().ToString();
		DontDestroyOnLoad(this);
	}
	
	public static void Init(string consumerKey, string consumerSecret)
    {
        ADTwitterBinding.Init(consumerKey, consumerSecret);		
    }
	
	public static bool IsLoggedIn()
    {
        return ADTwitterBinding.IsLoggedIn();		
    }
	
    public static void Login( string username, string password)
    {
        // Login initialises again before logging in, so it works even when Init was never called.
        ADTwitterBinding.Init( TWITTER_CONSUMER_KEY, TWITTER_CONSUMER_SECRET );
        ADTwitterBinding.Login( username, password );		
    }
	
    public static void Logout()
    {
        ADTwitterBinding.Logout();		
    }
	
    public static string GetLoggedinUsersName()
    {
        return ADTwitterBinding.LoggedInUsername();		
    }
	
    public static void PostStatusUpdate(string status)
    {
        ADTwitterBinding.PostStatusUpdate(status);		
    }
	
    public static void GetHomeTimeline()
    {
        ADTwitterBinding.GetHomeTimeline();		
    }
		
    /// <summary>
    /// The string parameter is ignored; it exists so the callback keeps a one-string shape like the
    /// other handlers.
    /// </summary>
    public void twitterLoginSucceeded(string empty)
	{
		// The null check is needed because raising an event with no subscribers throws
		// NullReferenceException.
		if(twitterLogin != null)
			twitterLogin(); // login succeeded
	}
	
	public void twitterLoginDidFail(string error)
	{
		if(twitterLoginFailed != null)
			twitterLoginFailed(error); // login failed
	}
	
	public void twitterPostSucceeded(string empty)
	{
		if(twitterPost != null)
			twitterPost(); // status update succeeded
	}
	
	public void twitterPostDidFail(string error)
	{
		if(twitterPostFailed != null)
			twitterPostFailed(error); // status update failed
	}
	
	public void twitterHomeTimelineDidFail(string error)
	{
		if(twitterHomeTimelineFailed != null)
			twitterHomeTimelineFailed(error); // home timeline request failed
	}
	
	public void twitterHomeTimelineDidFinish(string results)
	{
		if(twitterHomeTimelineReceived != null)
			twitterHomeTimelineReceived(results); // home timeline request succeeded
	}
}
