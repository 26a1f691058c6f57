using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityExtensions;

/// <summary>
/// A save/load slot button.
/// </summary>
public class SaveLoadButton : MonoBehaviour
{
    /// <summary>
    /// Saves on click function.
    /// </summary>
    private BELRENEXAction m_onClickAction;
    /// <summary>
    /// If this is a loading function.
    /// Otherwise it's a saving function.
    /// </summary>
    private bool m_isLoad;
    /// <summary>
    /// Saveload ID number.
    /// </summary>
    private int m_id = 1;

    [SerializeField]
    private Image m_screenShotImage;
    [SerializeField]
    private Text m_titleText;
    [SerializeField]
    private Text m_dateText;
    [SerializeField]
    private Text m_noneText;
    [SerializeField]
    private Sprite m_emptySlot;
    [SerializeField]
    private Sprite m_savedSlot;

    public int ID
    {
        get
        {
            return m_id;
        }
    }

    /// <summary>
    /// This function initalizes the saveload data.
    /// </summary>
    /// <param name="id">Saveload ID number.</param>
    /// <param name="clickCallback">Saves on click function.</param>
    /// <param name="isload">If this is a loading function.</param>
    public void Init(int id, BELRENEXAction clickCallback, bool isload)
    {
        m_isLoad = isload;
        m_onClickAction = clickCallback;
        m_id = id;

        UpdateLooks();
    }

    public void UpdateLooks()
    {
        // A slot counts as saved only when its date key exists; title and screenshot are not
        // checked here.
        if(!PlayerPrefs.HasKey("saveFileDate_" + m_id))
        {
            m_screenShotImage.gameObject.SetActive(false);
            m_titleText.gameObject.SetActive(false);
            m_dateText.gameObject.SetActive(false);
            m_noneText.gameObject.SetActive(true);
            GetComponent<Image>().sprite = m_emptySlot;
            return;
        }

        //Show the correct assets
        m_noneText.gameObject.SetActive(false);
        m_screenShotImage.gameObject.SetActive(true);
        m_titleText.gameObject.SetActive(true);
        m_dateText.gameObject.SetActive(true);

        //Set title
        m_titleText.text = PlayerPrefs.GetString("saveFileTitle_" + m_id);
        //Set the date
        int unixTime = PlayerPrefs.GetInt("saveFileDate_" + m_id);
        // The stored date is seconds since the Unix epoch in UTC, so 86400 shows as 2 January
        // 1970, 00:00 UTC, formatted with the current culture.
        DateTime date = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        date = date.AddSeconds(unixTime);
        m_dateText.text = date.ToString();

        //Set the screenshot
        m_screenShotImage.sprite = LoadPNG(Application.persistentDataPath + "\\PrintScreenImage\\" + "save_slot_" + m_id);

        //Change the look of the background
        GetComponent<Image>().sprite = m_savedSlot;
    }

    public Sprite LoadPNG(string filePath)
    {
        Debug.Log(filePath);

        if (File.Exists(filePath))
        {
            byte[] bytes = File.ReadAllBytes(filePath);
            // LoadImage replaces the size and format given here with those of the PNG data, so
            // 128x128 is only a starting value.
            Texture2D tex = new Texture2D(128, 128, TextureFormat.ASTC_RGBA_12x12, false);
            tex.LoadImage(bytes);

            // sprite from texture 
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            Debug.LogError("IMAGE NOT FOUND path:" + filePath);
        }
        // Callers get a null sprite when the file is missing, which leaves the image blank rather
        // than throwing.
        return null;
        
    }

    /// <summary>
    /// If the Slot is clicked, this will be called.
    /// </summary>
    public void OnClick()
    {
        if(m_isLoad)
        {
            // The slot number is sent as the key, with an empty value, so each slot shows up as
            // its own parameter.
            Analytics.CustomEvent("Load", new Dictionary<string, object>
            {
                { m_id.ToString(), string.Empty},
            });
        }
        else
        {
            Analytics.CustomEvent("Save", new Dictionary<string, object>
            {
                { m_id.ToString(), string.Empty},
            });
        }

        // Analytics is sent before the callback, so it is recorded even if the callback changes
        // scenes.
        m_onClickAction.InvokeEvent(m_id);
    }
}
