/*
 * Static bridge to device services that, as written here, does no platform work: every void method
 * is empty and every query returns a fixed value. ADUtilServiceManager forwards its own callers to
 * these methods.
 */
using UnityEngine;

public sealed class ADUtilServiceBinding 
{
    public static void CreateMIOptimizer()
    {
    }

    public static string getCurrentLocale()
    {
        // Both locale queries return this same value, so the app locale and the device locale
        // always agree here.
        return "SG";
    }

    public static string getCurrentDeviceLocale()
    {
        return "SG";
    }
    
    public static string getCurrentLanguage()
    {
        return "EN";
    }

    public static int getCurrentTimeZone()
    {
        // Whole-hour offset as a plain int; callers get 8 whatever the device setting.
        return 8;
    }

	public static void registerForRemoteNotifcations(ADRemoteNotificationType types)
    {
    }
	
    public static void unregisterForRemoteNotifcations()
    {
    }
	
	public static void registerForLocalNotifications(string content, int afterSeconds)
    {
    }
	
    public static void unregisterForLocalNotifications()
    {
    }
	
	public static ADRemoteNotificationType getEnabledRemoteNotificationTypes()
    {
        return ADRemoteNotificationType.None;
    }

	public static int getBadgeCount()
	{
		return 0;
	}

	public static void setBadgeCount(int badgeCount)
	{
	}
	
	public static ADUIInterfaceOrientation getStatusBarOrientation()
	{
		return ADUIInterfaceOrientation.Portrait;
	}
	
	public static void askForReview(string p_Url, string p_Title, string p_Body, string p_Btn1, string p_Btn2, string p_Btn3)
	{
	}

	public static bool needToShowReview()
	{
		
		// Always false, so any caller gated on this never prompts for a review.
		return false;
	}
	
	public static void zipLogFile()
	{
		
	}
	
	public static void setUserData(string userId, int level, int friendCount)
	{
		
	}

	public static void trackPurchase(string  productId, string currency, double price)
	{
		
	}

	public static void MinimizeApp()
	{
	}
}
