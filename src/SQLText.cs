/*
 * Looks up localized text by token in an SQLite table whose columns are language codes, caching
 * each result in a static map along with the GameObjects that requested it. ConfigureDb opens the
 * database and resets the caches, and LoadLanguageSetting then picks the column from the device
 * language. LoadSqlText answers from the cache or queries the database. Each LateUpdate drops
 * cached entries whose requesters have all been destroyed, so later requests query again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObriTro;
using System.Linq;
using UnityExtensions;

[Serializable]
public class SqlString
{

	[SerializeField]
	private string m_str;

	[SerializeField]
	private List<GameObject> m_refGoList = new List<GameObject> ();

	public SqlString (string str, GameObject refGo)
	{
		m_str = str;
		m_refGoList.Add (refGo);
	}

	public string getStr (GameObject refGo)
	{
		if (!m_refGoList.Contains (refGo)) {
			m_refGoList.Add (refGo);
		}
		
		return m_str;
	}

	public string str {
		get{ return m_str; }
		private set { m_str = value; }
	}

	public int getRefCount {
		get {
			UpdateReferenceCount ();
			return m_refGoList.Count;
		}
	}

	private void UpdateReferenceCount ()
	{
		// Unity's == null is true for destroyed objects, so they are pruned here, and a null refGo
		// from the constructor is dropped the same way. The i-- rechecks the element shifted into
		// the freed slot.
		for (int i = 0; i < m_refGoList.Count; i++) {
			if (m_refGoList [i] == null) {
				m_refGoList.RemoveAt (i);
				i--;
			}
		}
	}
}

public class SqlText : CSingleton
		// mono behavior to allow local text consistency update
{
	private static SqliteDatabase s_sqlDb;
	private static string s_dbName;

	[SerializeField]
	private static Dictionary<string, SqlString> s_currentText
		= new Dictionary<string, SqlString> ();

	[SerializeField]
	private static Dictionary< string, Dictionary<string, SqlString> > s_allText
		= new Dictionary< string, Dictionary<string, SqlString> > ();

	private bool m_bInit;

	private void LateUpdate ()
	{
		CheckRefCount ();
	}

	public bool IsInit ()
	{
		return m_bInit;
	}

	public string getDbName {
		get {
			return s_dbName;
		}
	}

	public void ConfigureDb (string dbName)
	{
		s_dbName = dbName;
		// Both static caches are replaced, dropping text cached from any earlier database.
		s_currentText = new Dictionary<string, SqlString> ();
		s_allText = new Dictionary< string, Dictionary<string, SqlString> > ();
		
		s_sqlDb = new SqliteDatabase (dbName);
	}

	public bool CheckDBConnection (string key)
	{
		if (s_sqlDb != null) {
			string sqlQuery = string.Format ("select {0} from localized_texts Where TOKEN = '{1}'", s_langEnum, EscapeSqlValue (key));
		
			DataTable dtTable = s_sqlDb.ExecuteQuery (sqlQuery);
			
			// True for any returned table, even one with no rows.
			if (dtTable != null) {
				return true;
			}
		}

		return false;
	}

	// we need to call this before loading anything so that the SQLDB will return
	// correct language
	public void LoadLanguageSetting ()
	{
		// Starting at -1 means the device-language branch always runs.
		int current = -1;
		if (current == -1) {
			D.Warn ("Language is NOT set, using phone settings!");
			string language = ADUtilServiceBinding.getCurrentLanguage ();
			
			language = language.ToUpper ();
			
			if (language == "JA") {
				language = "JP";
			}
			
			if (language == "PT") {
				language = "PR";
			}
			
			// The languages ChangeLanguage can switch to.
			string supportedLanguages = "EN,JP,FR,PR,ES";
			
			// An unsupported language returns before ChangeLanguage, leaving s_langEnum at EN and
			// IsInit false.
			if (!supportedLanguages.Contains (language.ToUpper ())) {
				//use English as default
				return;
			}
			
			s_langEnum = language;
			current = GetLanguageId (s_langEnum);
			
		}
			
		ChangeLanguage (current);
		m_bInit = true;
	}

	public int GetSelectedLanguage {
		get { return s_languageID; }
	}

	public string LoadSqlText (string key, GameObject refGo)
	{
		// A hit also registers refGo, keeping the entry alive while that object exists.
		if (s_currentText.ContainsKey (key)) {
			return s_currentText [key].getStr (refGo);
		}
		if (s_sqlDb == null) {
			D.Error ("SQL DB IS NULL RETURNING EMPTY STRING");
			return string.Empty;
		}
		// The language code is used as the column name, and single quotes in the key are doubled,
		// so it's is sent as 'it''s'.
		string sqlQuery = string.Format ("select {0} from localized_texts Where TOKEN = '{1}'", s_langEnum, EscapeSqlValue (key));
		
		DataTable dtTable = s_sqlDb.ExecuteQuery (sqlQuery);
		
		if (dtTable != null && dtTable.Rows != null && dtTable.Rows.Count > 0) {
			DataRow dr = dtTable.Rows [0];
			string ret = (string)dr [dtTable.Columns [0]];
			D.Warn ("queried value for key " + key + " is " + ret);
			s_currentText.Add (key, new SqlString (ret, refGo));
			return s_currentText [key].getStr (refGo);
		} else {
			D.Warn (" the text that you are trying to load is not in SqlDB");
			return key;
		}
	}

	private static string EscapeSqlValue (string value)
	{
		if (value == null) {
			return value;
		}
		return value.Replace ("'", "''");
	}

	private static string s_langEnum = "EN";
	private static int s_languageID;

	private void ChangeLanguage (int selectedLanguage)
	{
		s_languageID = selectedLanguage;
		// Ids 0 and 10 both give EN. An id with no case keeps the previous s_langEnum while
		// s_languageID still changes.
		switch (selectedLanguage) {
		case 0:
		case 10:
			s_langEnum = "EN";
			break;
		case 1:
			s_langEnum = "JP";
			break;
		case 2:
			s_langEnum = "FR";
			break;
		case 3:
			s_langEnum = "PR";
			break;
		case 8:
			s_langEnum = "ES";
			break;

		}
	}

	private int GetLanguageId (string locale)
	{
		// Checked in this order as substrings; anything unmatched falls back to 0, which
		// ChangeLanguage maps to EN.
		if (locale.Contains ("EN")) {
			return 0;
		} else if (locale.Contains ("JP")) {
			return 1;
		} else if (locale.Contains ("FR")) {
			return 2;
		} else if (locale.Contains ("PR")) {
			return 3;
		} else if (locale.Contains ("ES")) {
			return 8;
		}
		return 0;
	}

	private void CheckRefCount ()
	{
		List<string> destoryList = new List<string> ();
		// Removal waits for a second loop because the dictionary can't change while its keys are
		// enumerated.
		foreach (string key in s_currentText.Keys) {
			if (s_currentText [key].getRefCount == 0) {
				destoryList.Add (key);
			}
		}
		
		foreach (string key in destoryList) {
			s_currentText.Remove (key);
		}
		destoryList.Clear ();
	}
}
