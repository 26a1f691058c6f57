using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System;
using System.IO;
using System.Text;
using Ionic.Zlib;
using UnityExtensions;
using System.Collections.Generic;

namespace ObriTro
{

	/// <summary>
	/// Holds the loaded Player and GB_DEFAULT, and writes the player to one file per slot as gzip,
	/// then Base64, then Encrypt.
	/// </summary>
	public class GameStateManager : CSingleton
	{
		public delegate void PostingToS3RestrictionCheck();

		public PostingToS3RestrictionCheck postingToS3RestrictionCheck;

		delegate void OnAuthenticationDone(bool success);

		private Player player;
		
		private bool is_writing;

        public GB_DEFAULT m_GB_DEFAULT;

		private bool is_corrupt;

		// only for S3 response time :(
		private bool m_tokenSent;
		private bool _gettingCredentials;

		private OnAuthenticationDone onAuthenticationDone;


		private BELRENEXAction OnGameStateFetchedFromS3;

		private bool _isDestroying;

		public delegate void OnGameStatePostedToS3(bool success);
		public static event OnGameStatePostedToS3 OnStatePosted;

		private bool _isAutoSave;
		
		void Awake()
		{
			is_writing = false;
            // GameLoader writes ids into m_GB_DEFAULT during login, so it must exist before
            // loading starts.
            m_GB_DEFAULT = new GB_DEFAULT();
		}

		void OnApplicationPause(bool paused)
		{
			if (paused && !string.IsNullOrEmpty(ObriTroUtilities.getPlayerKey()))
			{
				if (GameLoader.Instance.CurrentLoadingStatus == GameLoadingStatus.Fetched_User_Data)
				{
				}
			}
		}

		void OnApplicationQuit()
		{
			if (!string.IsNullOrEmpty(ObriTroUtilities.getPlayerKey()))
			{
				if (GameLoader.Instance.CurrentLoadingStatus == GameLoadingStatus.Fetched_User_Data)
				{
				}
			}
		}

		void OnDestroy()
		{		
			_isDestroying = true;
		}

		public Player GamePlayer
		{
			get { return player; }
			set { player = value; 
				
				// With auto-save on, every new player starts another save loop on slot 0.
				if(_isAutoSave)
					this.StartTask(CheckDirtyData(0)); // check the game state for updates...
			}
		}
		
		public bool IsCorrupt
		{
			get { return is_corrupt; }
			set { is_corrupt = value; }
		}


		/// <summary>
		/// With auto-save off this runs once and ends. With it on it repeats every second. player
		/// must be non-null.
		/// </summary>
		private IEnumerator CheckDirtyData(int slotID)
		{
			while(true)
			{
				// save immediately when dirty is true
				if(player.IsDirty && !is_writing && !player.isSaveDisable)
				{
					PersistData(slotID);
				}
				else if(!is_writing && !player.isSaveDisable)
					PersistData(slotID); // saves whatever data is immediacy available at the end of the loop..
          
				// check the game state for updates... if auto save is runningc
				if(_isAutoSave)
					yield return new WaitForSeconds(1f);
				else
					break; //dont continue if auto save isnt running..
			}
			yield return null;
		}
		
		//triggers the loop always to save, but not to save when another save is going on, this is used for event save
		// for auto save its always there, but has some limit how frequent to save. if you save manually it wont skip it
		// only save when logic demands and allows. logic may take time or may be idle when needed to be hardsave..
		public void saveData(int slotID)
		{
			// slotID becomes the suffix of the file name, e.g. slot 99 writes the state file name
			// followed by "99".
			this.StartTask(CheckDirtyData(slotID));
		}

		private string GameStatePath
        {
            get
            {
           		//slot 1 naming
				return LocalPath.GameStatePath + ObriTroUtilities.GameStateFileName();
            }
        }
		
		public virtual void PersistData(int slotID)
		{
			// Cleared before writing, so changes made during the write mark the player dirty
			// again.
			player.IsDirty = false;
			string path = GameStatePath + slotID;
			Directory.CreateDirectory(LocalPath.GameStatePath);
			Debug.Log("final path for saving stream data is " + path);
			
			Dictionary<string, object> dict = player.ToDict();
			
			string content = JsonWriter.Serialize(dict);
			
			// A reader must undo these steps in reverse: UTF-8 decode, decrypt, Base64 decode,
			// gunzip.
			byte[] zipbytes  = GZipStream.CompressString(content);
			string base64    = ObriTroUtilities.EncodeBytesToBase64(zipbytes);
			string encrypted = base64.Encrypt();
			byte[] fileBytes = Encoding.UTF8.GetBytes(encrypted);
			using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
			{
				try
				{
					// OpenOrCreate keeps an existing file's length, so SetLength drops old bytes
					// when the new content is shorter.
					fs.SetLength(fileBytes.Length);
					fs.Flush();
					
					// While set, the saves in CheckDirtyData are skipped until the write ends.
					is_writing = true;
					fs.Write(fileBytes, 0/* offeset */, fileBytes.Length);
					fs.Flush();
					is_writing = false;
				}
				catch (SystemException ex)
				{
					Debug.Log("Exception occoured while writing" + ex.Message);
					is_writing = false;
					// The changes were not written, so the player stays dirty for the next save.
					player.IsDirty = true;
				}
				finally
				{
					fs.Close();
				}
			}
		}


		public void RestoreComplete(bool isSuccess)
		{
			GameLoader.Instance.RestoreGameStateRequestCompleted(isSuccess);
		}
		
		public void PostReportStatus(bool isStatus)
		{
			// Raised only when there is a subscriber.
			if(OnStatePosted != null)
				OnStatePosted(isStatus);

		}
	}
}
