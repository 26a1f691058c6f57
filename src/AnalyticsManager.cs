/*
 * Two analytics hooks whose bodies are empty, so calling either does nothing.
 */
using UnityEngine;

public static class AnalyticsManager {

    public static void Init() {

    }

    public static void trackInstall()
    {

    }
	
}
