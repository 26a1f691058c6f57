/*
 * Builds the game's on-device folder paths on first use and caches them in static fields, so
 * Unity's path lookup and the string concatenation run once per folder. Six folders sit under the
 * persistent data path and one under the temporary cache path. Every value ends with a slash, so
 * callers append a file name directly, as in DataPath + "save.json".
 */
using UnityEngine;

public sealed class LocalPath
{
    public static string DataPath
    {
        get
        {
            if (_dataPath == null)
            {
                _dataPath = Application.persistentDataPath + "/Data/";
            }
            return _dataPath;
        }
    }

    public static string GameStatePath
    {
        get
        {
            if (_gameStatePath == null)
            {
              _gameStatePath = Application.persistentDataPath + "/State/";
            }
            return _gameStatePath;
        }
    }

    public static string TempPath
    {
        get
        {
            // Unlike the others, this root is Unity's temporary cache location, which the platform
            // may clear, so only disposable files belong here.
            if (_tempPath == null)
            {
                _tempPath = Application.temporaryCachePath + "/Temp/";
            }
            return _tempPath;
        }
    }

    public static string AnalyticsPath
    {
        get
        {
            if (_analyticsPath == null)
            {
                _analyticsPath = Application.persistentDataPath + "/Analytics/";
            }
            return _analyticsPath;
        }
    }

    public static string LogPath
    {
        get
        {
            if (_logPath == null)
            {
                _logPath = Application.persistentDataPath + "/Log/";
            }
            return _logPath;
        }
    }

    public static string BannerPath
    {
        get
        {
            if (_bannerPath == null)
            {
                _bannerPath = Application.persistentDataPath + "/Banner/";
            }
            return _bannerPath;
        }
    }

    public static string DLCPath
    {
        get
        {
            if (_dlcPath == null)
            {
                _dlcPath = Application.persistentDataPath + "/DLC_Data/";
            }
            return _dlcPath;
        }
    }

    /// <summary>
    /// Each field stays null until its property is first read, and nothing resets it afterwards.
    /// </summary>
    static string _dataPath;
    static string _gameStatePath;
    static string _tempPath;
    static string _analyticsPath;
    static string _logPath;
    static string _bannerPath;
    static string _dlcPath;
}
