/*
 * Builds the Player for a save slot and is the IGameState that SceneStarter.GetGamePlayerHandler
 * returns. When the slot has no file, a new GamePlayer runs its default-state script. Otherwise
 * the file's bytes are read as UTF-8 text and passed through Decrypt and DecodeBase64String. The
 * result is GZip-decompressed with Ionic.Zlib and parsed by JsonFx into a dictionary that fills a
 * new GamePlayer.
 */
using UnityEngine;
using System.Collections.Generic;
using ObriTro;
using UnityExtensions;
using Ionic.Zlib;

public class GamePlayerHandler : IGameState {

    public GamePlayerHandler()
    {
       
    }

    public Player GetPlayer(int slotID)
    {
        string folderPath = LocalPath.GameStatePath;
        // The slot number is appended straight after the file name, so slot 3 reads that name
        // followed by 3.
        string filePath = folderPath + ObriTroUtilities.GameStateFileName() + slotID;
        if (!ObriTroUtilities.CheckForExists(folderPath, ObriTroUtilities.GameStateFileName() + slotID))
        {
            GamePlayer player = new GamePlayer();
            player.RunDefaultStateScript();
            return player;
        }
        else
        {
            try
            {
                var content = System.IO.File.ReadAllBytes(filePath);
                if (content != null && content.Length > 0)
                {
                    string fileData = System.Text.Encoding.UTF8.GetString(content);

                    string decryptedFile = fileData.Decrypt();
                    byte[] decodeBase64 = decryptedFile.DecodeBase64String();
                    string decompress = GZipStream.UncompressString(decodeBase64);
                    Dictionary<string, object> rawDict = JsonFx.Json.JsonReader.Deserialize(decompress, typeof(Dictionary<string, object>)) as Dictionary<string, object>;
                    GamePlayer player = new GamePlayer();
                    player.FromDict(new DictionaryExtended(rawDict));
                    return player;
                }
            }
            catch (ZlibException)
            {
                // Only decompression failures are rewrapped; any other exception propagates
                // unchanged.
                throw new System.SystemException("Invalid Data compression");
            }
        }
        // Reached only when the read returns no bytes.
        return null;
    }
}
