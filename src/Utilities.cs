/*
 * Static helpers for splitting colours, parsing query strings and formatting relative times.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObriTro;

public class Utilities {
	public static int designedWidth = 640;
	public static int designedHeight = 960;
	
	/// <summary>
	/// Example: 0x336699 gives R 51, G 102 and B 153; bits above the low 24 are ignored.
	/// </summary>
	public static RGB GetRGB(int colorInHex) {
		RGB result;
		result.R = (colorInHex & 0xff0000) >> 16;
		result.G = (colorInHex & 0xff00) >> 8;
		result.B = (colorInHex & 0xff);
		return result;
	}
	
	/// <summary>
	/// Splits on &amp; and then on =. Each pair needs an = and keys must be unique, and only the
	/// text before a second = is kept, so a=1=2 gives a mapped to 1.
	/// </summary>
	public static Dictionary<string, string> GetDictionaryFromQueryString(string sParams) {
		
		string[] keyvalues = sParams.Split('&');
		Dictionary<string, string> ret = new Dictionary<string, string>();
		foreach (string keyvalue in keyvalues) {
			string[] keyvaluesp = keyvalue.Split('=');
			ret.Add(keyvaluesp[0], keyvaluesp[1]);
		}
		return ret;
	}
	
	public static bool IsFXSupported()
	{
		return false;
	}
	
	public static string FormattedTimeSince(long timestamp, bool isExpiredTime) {
		DateTime dt = ObriTroUtilities.ConvertFromUnixTimestamp(timestamp);
		DateTime now = DateTime.UtcNow;
		
		// Seconds from the timestamp to now; for expiry times the sign is flipped, so a future
		// moment counts up.
		long lTime = (long) (now - dt).TotalSeconds;
		string suffix = isExpiredTime ? " later" : " ago";
		if (isExpiredTime) {
			lTime = lTime * -1;
		}
		
		string strTime = string.Empty;
        // Each branch divides by its unit and truncates. For example, 90 s gives "1 minute ago",
        // and a stamp 7200 s in the future with isExpiredTime gives "2 hours later".
        if (lTime < 60) {
            if (lTime == 0) {
                strTime = "Just now";
			}else{
				strTime = lTime + " second" + (lTime > 1 ? "s" : string.Empty) + suffix;
			}
        } else if (lTime < 3600) {  // 1 hours
            lTime /= 60;
            strTime = lTime + " minute" + (lTime > 1 ? "s" : string.Empty) + suffix;
        } else if (lTime < 3600 * 24) {    // 1 days
            lTime /= 3600L;
            strTime = lTime + " hour" + (lTime > 1 ? "s" : string.Empty) + suffix;
        } else if (lTime < 3600 * 24 * 7) {
            lTime /= 3600L * 24L;
            strTime = lTime + " day" + (lTime > 1 ? "s" : string.Empty) + suffix;
        } else if (lTime < 3600 * 24 * 30) { // 30days
            lTime /= 3600L * 24L * 7;
            strTime = lTime + " week" + (lTime > 1 ? "s" : string.Empty) + suffix;
        } else if (lTime < 3600 * 24 * 30 * 6) { // 6 months
            lTime /= 3600L * 24L * 30L;
            strTime = lTime + " month" + (lTime > 1 ? "s" : string.Empty) + suffix;
		}else{
			strTime = dt.ToString("dd/MM/yyyy");
		}
		return strTime;
	}
	
	public static void CenterUI(GameObject background, GameObject label1Obj, GameObject spriteObj, GameObject label2Obj, float spacing = 5.0f, bool centerOnScreen = true) {
	}
}
