/*
 * Keeps process-wide game flags and content version numbers as static properties. The static
 * constructor resets them to idle, with every busy flag off and every version at zero. Only
 * DataSheetVersion and PromoAssetsVersion are persisted: SaveVersionInfo writes them encrypted
 * into the version file under LocalPath.DataPath, and LoadVersionInfo reads them back. The Target
 * versions are not saved or loaded in this class.
 */
using UnityEngine;
using System.IO;
using System;
using ObriTro;
using UnityExtensions;

public static class GameStatus {
    static GameStatus() {

        IdleInGame = true;
        
        LoadingScene = false;
        ConnectingFacbook = false;
        InAppPurchasing = false;
        ShowingInterstitial = false;
        RatingApp = false;
        ShowingPopup = false;


        DataSheetVersion = 0;
        PromoAssetsVersion = 0;
        TargetDataSheetVersion = 0;
        TargetPromoAssetsVersion = 0;
        TargetLocalizationVersion = 0;
    }

    public static bool IdleInGame { get; set;}

    public static bool LoadingScene { get; set; }
    public static bool ConnectingFacbook { get; set; }
    public static bool InAppPurchasing { get; set; }
    public static bool ShowingInterstitial { get; set; }
    public static bool RatingApp { get; set; }
    public static bool ShowingPopup { get; set; }

    public static int DataSheetVersion { get; set; }
    public static int PromoAssetsVersion { get; set; }
    public static int TargetDataSheetVersion { get; set; }
    public static int TargetPromoAssetsVersion { get; set; }
    public static int TargetLocalizationVersion { get; set; }


    #region Version Info
    public static void LoadVersionInfo() {
        if(ObriTroUtilities.CheckForExists(LocalPath.DataPath, ObriTroConstants.VersionInfoFileName)) {
            try {
                // A decrypted empty string is treated as an unusable file, so the file is deleted
                // and the versions keep their current values.
                string data = File.ReadAllText(LocalPath.DataPath + ObriTroConstants.VersionInfoFileName).Decrypt();
                if(data == string.Empty) {
                    File.Delete(LocalPath.DataPath + ObriTroConstants.VersionInfoFileName);
                    return;
                }
                // Expects "<data>_<promo>", e.g. "12_3" gives DataSheetVersion 12 and
                // PromoAssetsVersion 3. A missing part or a non-number throws into the empty
                // catch, which can leave DataSheetVersion updated and PromoAssetsVersion
                // unchanged.
                string[] split = data.Trim().Split('_');
                DataSheetVersion = int.Parse(split[0]);
                PromoAssetsVersion = int.Parse(split[1]);
            }
            catch { }
        }
    }

    public static void SaveVersionInfo() {
        /* Make sure folder is available */
        Directory.CreateDirectory(LocalPath.DataPath);

        /* Create File */
        StreamWriter streamWriter = File.CreateText(LocalPath.DataPath + ObriTroConstants.VersionInfoFileName);
        // This is the same underscore format that LoadVersionInfo splits, and File.CreateText
        // replaces any existing file.
        string data = string.Format("{0}_{1}", DataSheetVersion, PromoAssetsVersion);
        streamWriter.Write(data.Encrypt());
        streamWriter.Close();
    }
    #endregion
   
}
