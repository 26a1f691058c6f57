using UnityEngine;
using ObriTro;
using System.Collections.Generic;
using UnityExtensions;

/// <summary>
/// This class controls the backgrounds.
/// </summary>
public class VNBackgroundControl : MonoBehaviour
{
    /// <summary>
    /// The state of the background.
    /// </summary>
    public int m_state;
    /// <summary>
    /// The name of the background.
    /// </summary>
    public string m_Name;

    /// <summary>
    /// The movement script attached to the GameObject.
    /// </summary>
    private TweenMove         m_MoveScript;
    /// <summary>
    /// The scaling script attached to the GameObject.
    /// </summary>
    private TweenScale        m_ScaleScript;
    /// <summary>
    /// The real scale of the background.
    /// </summary>
    private float             m_RealScale;
    /// <summary>
    /// The real position of the background.
    /// </summary>
    private Vector2           m_RealPos;

    /// <summary>
    /// This changes the immediate state of the background. This is the state loaded from a save file.
    /// </summary>
    /// <param name="state">The state to change to.</param>
    public virtual void changeState(int state)
    {
        m_state = state;
        return;
    }

    /// <summary>
    /// State 1 action.
    /// </summary>
    public virtual void action_1()
    {
        return;
    }

    /// <summary>
    /// State 2 action.
    /// </summary>
    public virtual void action_2()
    {
        return;
    }

    /// <summary>
    /// State 3 action.
    /// </summary>
    public virtual void action_3()
    {
        return;
    }

    /// <summary>
    /// State 4 action.
    /// </summary>
    public virtual void action_4()
    {
        return;
    }

    /// <summary>
    /// State 5 action..
    /// </summary>
    public virtual void action_5()
    {
        return;
    }

    /// <summary>
    /// State 6 action.
    /// </summary>
    public virtual void action_6()
    {
        return;
    }

    /// <summary>
    /// State 7 action.
    /// </summary>
    public virtual void action_7()
    {
        return;
    }

    /// <summary>
    /// State 8 action.
    /// </summary>
    public virtual void action_8()
    {
        return;
    }

    /// <summary>
    /// State 9 action.
    /// </summary>
    public virtual void action_9()
    {
        return;
    }

    /// <summary>
    /// Create the background.
    /// </summary>
    /// <param name="Name">The name of the background.</param>
    /// <param name="size">The size of the background.</param>
    public void Init(string Name, float size)
    {
        //Set the name
        m_Name = Name;
        //Set the size
        this.transform.localScale = Vector2.one * size;
        //Set the position
        m_RealPos = new Vector2(0, 0);
        // Position is recorded as the origin without moving the transform, so ToDict reports (0,
        // 0) until Move is called.
        m_RealScale = size;
    }

    /// <summary>
    /// This makes the background move.
    /// <param name="pos">The position to move to.</param>
    /// <param name="speed">The speed to use.</param>
    /// <param name="endAction">A function to call after moving.</param>
    /// </summary>
    public void Move(Vector2 pos, float speed, BELRENEXAction endAction)
    {
        if (m_MoveScript == null)
        {
            // The tween component is found or added once and then reused, so repeated moves
            // retarget one tween rather than stacking several.
            m_MoveScript = this.gameObject.GetComponent<TweenMove>();

            if (m_MoveScript == null)
            {
                m_MoveScript = this.gameObject.AddComponent<TweenMove>();
            }
        }

        m_MoveScript.objSpeed = speed;
        // Each move starts from where the object is now, so a move issued mid-tween continues
        // smoothly from the current point.
        m_MoveScript.fromPosition = this.transform.position;
        m_MoveScript.toPosition = pos;
        m_MoveScript.enabled = true;
        m_MoveScript.finishAction = endAction;
        // The target is stored at once, so a save taken during the tween records the end position
        // rather than the one on screen.
        m_RealPos = pos;
        return;
    }

    /// <summary>
    /// This forces the background to scale.
    /// </summary>
    /// <param name="size">The size to change to.</param>
    /// <param name="speed">The speed to use.</param>
    /// <param name="endAction">The function to call after scaling.</param>
    public void Scale(float size, float speed, BELRENEXAction endAction)
    {
        if (m_ScaleScript == null)
        {
            m_ScaleScript = this.gameObject.GetComponent<TweenScale>();

            if (m_ScaleScript == null)
            {
                m_ScaleScript = this.gameObject.AddComponent<TweenScale>();
            }
        }

        m_ScaleScript.toScale = new Vector2(size, size);
        m_ScaleScript.fromScale = this.transform.localScale;
        m_ScaleScript.scaleSpeed = speed;
        m_ScaleScript.enabled = true;
        m_ScaleScript.finishAction = endAction;
        // As with position, the target scale is what gets saved, even while the tween is still
        // running.
        m_RealScale = size;
        return;
    }

    /// <summary>
    /// Converts the background to a dictionary.
    /// </summary>
    /// <returns>A dictionary holding the background's data.</returns>
    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("BGName", m_Name);
        // Numbers are stored as strings and read back with float.Parse, both using the current
        // culture; a save written with a comma decimal separator may not parse under another
        // culture.
        dict.Add("posx", m_RealPos.x.ToString());
        dict.Add("posy", m_RealPos.y.ToString());
        dict.Add("scale", m_RealScale.ToString());
        dict.Add("state", m_state);
        return dict;
    }

    /// <summary>
    /// Sets up the background from a dictionary.
    /// </summary>
    /// <param name="info">The dictionary to use.</param>
    public void FromDict(DictionaryExtended info)
    {
        float posx = float.Parse(info.Get<string>("posx"));
        float posy = float.Parse(info.Get<string>("posy"));
        float scale = float.Parse(info.Get<string>("scale"));
        int state = info.Get<int>("state");

        m_RealScale = scale;
        m_RealPos = new Vector2(posx, posy);
        // changeState runs before the transform is set, so an override sees the old position and
        // scale.
        changeState(state);
        this.transform.position = m_RealPos;
        this.transform.localScale = Vector2.one * scale;
        return;
    }
}
