using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using AnimationState = Spine.AnimationState;
using ObriTro;

/// <summary>
/// This class controls the characters as well as all animations for them.
/// </summary>
public class VNCharacterControl : MonoBehaviour
{
    /// <summary>
    /// A reference to the skeleton animation for all animation functionality.
    /// </summary>
    [SerializeField]
    private SkeletonAnimation   m_skeletonAnimation;
    // This is how long to wait, in real seconds, between switching to open eye frame and closing eye frame.
    [Range(0f, 0.2f)]
    public float blinkDuration = 0.133f;

    // The slot name.
    [SpineSlot]
    string eyesSlotLeft = "EYELID-1";

    [SpineAttachment(slotField: "eyesSlotLeft")]
    string eyesOpenAttachmentLeftNormal = "Face-EyesLid-Left-1";

    [SpineAttachment(slotField: "eyesSlotLeft")]
    string eyesOpenAttachmentLeftAnnoyed = "Face-EyesLid-Left-2";

    [SpineAttachment(slotField: "eyesSlotLeft")]
    string blinkAttachmentLeft = "Face-EyesLid-Left-3";

    [SpineAttachment(slotField: "eyesSlotLeft")]
    string GiggleAttachmentLeft = "Face-EyesLid-Left-4";

    // The slot name.
    [SpineSlot]
    string eyesSlotRight = "EYELID-2";

    [SpineAttachment(slotField: "eyesSlotRight")]
    string eyesOpenAttachmentRightNormal = "Face-EyesLid-Right-1";

    [SpineAttachment(slotField: "eyesSlotRight")]
    string eyesOpenAttachmentRightAnnoyed = "Face-EyesLid-Right-2";

    [SpineAttachment(slotField: "eyesSlotRight")]
    string blinkAttachmentRight = "Face-EyesLid-Right-3";

    [SpineAttachment(slotField: "eyesSlotRight")]
    string GiggleAttachmentRight = "Face-EyesLid-Right-4";

    /// <summary>
    /// A list of face animation attachments of the mouth area.
    /// </summary>
    private List<Attachment> m_mouthAttachment;
    /// <summary>
    /// A list of face animation attachments of the left eyebrow area.
    /// </summary>
    private List<Attachment> m_eyebrowLAttachment;
    /// <summary>
    /// A list of face animation attachments of the right eyebrow area.
    /// </summary>
    private List<Attachment> m_eyebrowRAttachment;    

    /// <summary>
    /// A integer corresponding to what the current face animation is.
    /// </summary>
    public int m_currentFaceEmotion;

    /// <summary>
    /// A list of animation names that prevent blinking.
    /// </summary>
    private List<string> NoBlinkList = new List<string>{
        "Giggle",   
    };

    /// <summary>
    /// A list of animation names, all of which are acceptable for blinking. If not in this list, AnnoyedBlink will be used.
    /// </summary>
    private List<string> NormalBlinkList = new List<string>{
        "Idle",
        "Idle-Smile",
        "Curious",
        "HeadShake",  
        "Nod", 
    };

    /// <summary>
    /// An instance of the attached TweenMove script.
    /// </summary>
    private TweenMove           m_MoveScript;
    /// <summary>
    /// An instance of the attached TweenScale script.
    /// </summary>
    private TweenScale          m_ScaleScript;
    /// <summary>
    /// An instance of the attached TweenFade script.
    /// </summary>
    private TweenFade           m_FadeScript;
    /// <summary>
    /// The real position of the character in the world space.
    /// This is used in Move().
    /// It is also used to store position for ToDict().
    /// </summary>
    private float               m_realPosition;
    /// <summary>
    /// The real size of the character in the world space.
    /// This is used in Scale().
    /// It is also used to store scale for ToDict().
    /// </summary>
    private float               m_realScale;
    /// <summary>
    /// The name of the character.
    /// </summary>
    private string              m_charName;

    /// <summary>
    /// This function changes the current character animation.
    /// As well, it also will handle the stopping of coroutines depending on the animation.
    /// </summary>
    /// <param name="emotion">The emotion to change to.</param>
    /// <param name="faceEmotionInt">The facial animation to change to.</param>
    public void ChangeEmotion(string emotion, int faceEmotionInt)
    {
        //Set the current emotion
        m_currentFaceEmotion = faceEmotionInt;
        //Kill all blink coroutines
        StopCoroutine("NormalBlink");
        // Coroutines started by name can only be stopped by name, so both blink loops must keep
        // being started with strings.
        StopCoroutine("AnnoyedBlink");

        //Force a change in emotion
        m_skeletonAnimation.AnimationName = emotion;

        //If this emotion is NOT in the list of emotions that prevent regular blinks...
        if (!NoBlinkList.Contains(m_skeletonAnimation.AnimationName))
        {
            //Check if the emotion matches the correct linear eyelids
            if (NormalBlinkList.Contains(m_skeletonAnimation.AnimationName))
            {
                /*Blink normal*/

                //Force set the regular linear eyelid attachments
                m_skeletonAnimation.skeleton.SetAttachment(eyesSlotLeft, eyesOpenAttachmentLeftNormal);
                m_skeletonAnimation.skeleton.SetAttachment(eyesSlotRight, eyesOpenAttachmentRightNormal);
                //Start blinking
                StartCoroutine("NormalBlink");
            }
            //Otherwise, use a different set of eyes
            else
            {
                /*Annoyed blink*/

                //Force set the alternative linear eyelid attachments
                m_skeletonAnimation.skeleton.SetAttachment(eyesSlotLeft, eyesOpenAttachmentLeftAnnoyed);
                m_skeletonAnimation.skeleton.SetAttachment(eyesSlotRight, eyesOpenAttachmentRightAnnoyed);
                //Start blinking
                StartCoroutine("AnnoyedBlink");
            }
        }
        //If this animation is supposed to prevent blinks...
        else
        {
            //Force set the giggle eyelid attachments
            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotLeft, GiggleAttachmentLeft);
            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotRight, GiggleAttachmentRight);

            //Don't blink
        }

        //Switch and change the facial animation to the apropriate one given by the y value in the appropriate image. (The y of the animation matches the y of the attachment)
        switch(faceEmotionInt)
        {
            //Idle
            case 0:
                // Arguments are indices into the mouth, left eyebrow and right eyebrow lists
                // filled in Init, in that order.
                FaceEmotion(0, 0, 0);
                break;

            //Happy
            case 1:
                FaceEmotion(3, 0, 0);
                break;

            //Curious
            case 2:
                FaceEmotion(1, 0, 0);
                break;

            //Infuriated
            case 3:
                FaceEmotion(2, 2, 2);
                break;

            //Joking
            case 4:
                FaceEmotion(0, 1, 1);
                break;

            //Concerned
            case 5:
                FaceEmotion(0, 1, 0);
                break;
        }

        return;
    }

    /// <summary>
    /// This function will listen to the character animation and call some function if an event has occured.
    /// </summary>
    /// <param name="state">The animation state.</param>
    /// <param name="trackIndex">The index.</param>
    /// <param name="e">The animation event.</param>
    private void CharacterEvent(AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.String != null)
        {
            if (e.String.Trim() == "anim")
            {
                // An event whose string is "anim" switches the animation to a name equal to the
                // event's own name.
                m_skeletonAnimation.AnimationName = e.Data.Name;
            }

            else if (e.String.Trim() == "sfx")
            {
                // Sound keys are built as character name, slash, event name, so m_charName must be
                // set by Init first.
                Service.Get<SoundService>().PlayOneShot(m_charName + "/" + e.Data.Name);
            }
        }

        return;
    }

    /// <summary>
    /// This function will change the facial animation.
    /// </summary>
    /// <param name="mouth">The attachment for the mouth.</param>
    /// <param name="eyebrowL">The attachment for the left eyebrow.</param>
    /// <param name="eyebrowR">The attachment for the right eyebrow.</param>
    private void FaceEmotion(int mouth, int eyebrowL, int eyebrowR)
    {
        //Get the array of slots
        Slot[] slot = m_skeletonAnimation.skeleton.slots.Items;

        //Change the mouth attachment
        slot[19].attachment = null;
        // Slot indices 19, 13 and 10 must match the ones used in Init; an index past a list's end
        // throws.
        slot[19].attachment = m_mouthAttachment[mouth];

        //Change the left eyebrow attachment
        slot[13].attachment = null;
        slot[13].attachment = m_eyebrowLAttachment[eyebrowL];

        //Change the right eyebrow attachment
        slot[10].attachment = null;
        slot[10].attachment = m_eyebrowRAttachment[eyebrowR];

        return;
    }

    /// <summary>
    /// This function is a normal blinking coroutine.
    /// </summary>
    /// <returns>Unity returns</returns>
    IEnumerator NormalBlink()
    {
        while (true)
        {
            // Each blink waits a random 1.25 to 3 seconds, then shows closed lids for
            // blinkDuration.
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.25f, 3f));

            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotLeft, blinkAttachmentLeft);
            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotRight, blinkAttachmentRight);


            yield return new WaitForSeconds(blinkDuration);

            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotLeft, eyesOpenAttachmentLeftNormal);
            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotRight, eyesOpenAttachmentRightNormal);
        }
    }

    /// <summary>
    /// This function is an annoyed blinking coroutine.
    /// </summary>
    /// <returns>Unity returns</returns>
    IEnumerator AnnoyedBlink()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.25f, 3f));

            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotLeft, blinkAttachmentLeft);
            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotRight, blinkAttachmentRight);


            yield return new WaitForSeconds(blinkDuration);

            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotLeft, eyesOpenAttachmentLeftAnnoyed);
            m_skeletonAnimation.skeleton.SetAttachment(eyesSlotRight, eyesOpenAttachmentRightAnnoyed);
        }
    }

    /// <summary>
    /// This function initalizes the character.
    /// </summary>
    /// <param name="name">The name of the character.</param>
    /// <param name="pos">The position of the character.</param>
    /// <param name="size">The size of the character.</param>
    public void Init(string name, float pos, float size)
    {
        m_charName = name;
        //Get the move script
        m_MoveScript = GetComponent<TweenMove>();
        //Get the scale script
        m_ScaleScript = GetComponent<TweenScale>();
        //Get the fade script
        m_FadeScript = GetComponent<TweenFade>();

        //Instantiate the mouth attachment list
        m_mouthAttachment = new List<Attachment>();
        //Instantiate the left eyebrow attachment list
        m_eyebrowLAttachment = new List<Attachment>();
        //Instantiate the right eyebrow attachment list
        m_eyebrowRAttachment = new List<Attachment>();
        
        //Set the position and size, given by parameters.
        SetPosAndSize(pos, size);
        //Fade in
        Fade(true);

        //Quick shortcut to get the skeleton
        Skeleton skeleton = m_skeletonAnimation.skeleton;
        //Get the facial animation attachments and return the lists to their respective lists given the appropriate slot range.
        skeleton.data.defaultSkin.FindAttachmentsForSlot(19, m_mouthAttachment);
        skeleton.data.defaultSkin.FindAttachmentsForSlot(13, m_eyebrowLAttachment);
        skeleton.data.defaultSkin.FindAttachmentsForSlot(10, m_eyebrowRAttachment);

        //If this animation does not prevent blinks...
        if (!NoBlinkList.Contains(m_skeletonAnimation.AnimationName))
        {
            //Check if the emotion matches the correct linear eyelids
            if (NormalBlinkList.Contains(m_skeletonAnimation.AnimationName))
            {
                /*Blink normal*/

                StartCoroutine("NormalBlink");
            }
            //Otherwise, use a different set of eyes
            else
            {
                /*Annoyed blink*/

                StartCoroutine("AnnoyedBlink");
            }
        }

        //Start listening to the character animation
        m_skeletonAnimation.state.Event += CharacterEvent;
        return;
    }

    /// <summary>
    /// Moves the character.
    /// </summary>
    /// <param name="speed">The speed at which to move at.</param>
    /// <param name="pos">The position at which to move to.</param>
    public void Move(float speed, float pos)
    {
        m_MoveScript.objSpeed = speed;
        m_MoveScript.fromPosition = this.transform.position;
        m_MoveScript.toPosition = new Vector2(pos, 0);
        m_MoveScript.enabled = true;
        m_realPosition = pos;
        return;
    }

    /// <summary>
    /// Fade the character either in or out.
    /// </summary>
    /// <param name="isFadeIn">True for fading in, false for fading out.</param>
    public void Fade(bool isFadeIn)
    {
        // Both directions use 0 to 1 alpha; isInverse alone decides in or out.
        m_FadeScript.fromAlpha = 0f;
        m_FadeScript.toAlpha = 1f;
        if (isFadeIn)
        {
            m_FadeScript.isInverse = false;
        }
        else
        {
            m_FadeScript.isInverse = true;
        }
        m_FadeScript.enabled = true;
        return;
    }

    /// <summary>
    /// Scales the character up or down depending on input size.
    /// </summary>
    /// <param name="size">The size of the character.</param>
    /// <param name="speed">The speed at which to scale the character at.</param>
    public void Scale(float size, float speed)
    {
        m_ScaleScript.toScale = new Vector2(size, size);
        m_ScaleScript.fromScale = this.transform.localScale;
        m_ScaleScript.scaleSpeed = speed;
        m_ScaleScript.enabled = true;
        m_realScale = size;
        return;
    }

    /// <summary>
    /// This function will destroy the character.
    /// </summary>
    public void DestroyObject()
    {
        Fade(false);
        // The object is destroyed once the fade time ends, so the fade-out can finish first.
        Destroy(this.gameObject, m_FadeScript.fadeTime);
    }

    /// <summary>
    /// This function will convert the current character into a dictionary.
    /// </summary>
    /// <returns>A dictionary holding the character's data.</returns>
    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("pos", m_realPosition.ToString());
        dict.Add("scale", m_realScale.ToString());
        dict.Add("emotion", m_skeletonAnimation.AnimationName);
        dict.Add("faceEmotion", m_currentFaceEmotion);
        return dict;
    }

    /// <summary>
    /// This function will set up this character given a dictionary.
    /// </summary>
    /// <param name="info">The dictionary to use.</param>
    public void FromDict(DictionaryExtended info)
    {
        //Change the emotion and facial emotion
        this.ChangeEmotion(info.Get<string>("emotion"), info.Get<int>("faceEmotion"));

        //Set the position and scale
        SetPosAndSize(float.Parse(info.Get<string>("pos")), float.Parse(info.Get<string>("scale")));
    }

    /// <summary>
    /// This function will set the position and scale of the character.
    /// </summary>
    /// <param name="pos">The position to use.</param>
    /// <param name="size">The size to use.</param>
    private void SetPosAndSize(float pos, float size)
    {
        this.transform.position = new Vector3(pos, 0f);
        this.transform.localScale = new Vector3(size, size, 1f);
        m_realPosition = pos;
        m_realScale = size;
        return;
    }
}
