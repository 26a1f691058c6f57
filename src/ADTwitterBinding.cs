/*
 * Exposes a fixed set of Twitter actions, implemented in native code linked into the iOS player,
 * as static C# methods. Each wrapper checks Application.platform first. On the iPhone player it
 * forwards its arguments straight to the matching native function and returns that function's
 * result. On Android it only writes a not-supported message through D.Log. On any other platform,
 * such as the editor, it does nothing. No state is kept on the C# side.
 */
using UnityEngine;
using System.Runtime.InteropServices;
 
/**
 * Class that interacts with the native iOS plugin.
 * Contains all external functions as well as a set of C# wrapper functions.
 */
public class ADTwitterBinding {
	
	#region imports
    /// <summary>
    /// "__Internal" resolves these symbols from code statically linked into the iOS player rather
    /// than from a separate library, so they can only be called there; that is why every wrapper
    /// checks the platform before calling.
    /// </summary>
    [DllImport ("__Internal")]
    private static extern void _twitterInit( string consumerKey, string consumerSecret );

    [DllImport ("__Internal")]
    private static extern bool _twitterIsLoggedIn();
	
    [DllImport ("__Internal")]
    private static extern string _twitterLoggedInUsername();
	
    [DllImport ("__Internal")]
    private static extern void _twitterLogin( string username, string password );
    
	[DllImport ("__Internal")]
    private static extern void _twitterLogout();
	
	[DllImport ("__Internal")]
    private static extern void _twitterPostStatusUpdate( string status );

	[DllImport ("__Internal")]
    private static extern void _twitterGetHomeTimeline();
	
	#endregion
	
	// C# wrapper methods, call these to make the native plugin do something
    public static void Init(string consumerKey, string consumerSecret)
    {
		// Only the iPhone player reaches native code; Android logs, and every other platform falls
		// through silently.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
        	_twitterInit( consumerKey, consumerSecret );
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			D.Log("Android [Init] - Not Supported yet!", false);
		}
    }
	
    public static bool IsLoggedIn()
    {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
        	return _twitterIsLoggedIn();
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			D.Log("Android [isLoggedIn] - Not Supported yet!", false);
		}
		// Reached on Android and on every non-iOS platform, so callers get false there rather than
		// an exception.
		return false;
    }
	
    public static string LoggedInUsername()
    {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
        	return _twitterLoggedInUsername();
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			D.Log("Android [LoggedInUsername] - Not Supported yet!", false);
		}
		// Non-iOS platforms get string.Empty; on iOS the native result is returned as is.
		return string.Empty;
    }
	
    public static void Login( string username, string password )
    {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
        	// Credentials are handed to the native side unchanged; no validation happens here.
        	_twitterLogin( username, password );
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			D.Log("Android [Login] - Not Supported yet!", false);
		}
    }

    public static void Logout()
    {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
        	_twitterLogout();	
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			D.Log("Android [logout] - Not Supported yet!", false);
		}
    }
	
    public static void PostStatusUpdate( string status )
    {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
        	_twitterPostStatusUpdate( status );
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			D.Log("Android [postStatusUpdate] - Not Supported yet!", false);
		}
    }
	
    public static void GetHomeTimeline()
    {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
        	_twitterGetHomeTimeline();		
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			D.Log("Android [getHomeTimeline] - Not Supported yet!", false);
		}
    }
	
}
