/*
 * Pooled floating text that can track a character on screen. Initialize must be called first, to
 * give each instance the shared pool queue. SetContent fills the text and background, then a Show
 * method activates the label. HideText deactivates it and puts it back in the queue. To follow a
 * character, its world position is mapped to viewport space by the character camera and back to
 * world space by the UI camera.
 */
using System.Collections;
using Bravebex.BattleSystem.Model;
using UnityEngine;

public class FloatTextControl : MonoBehaviour
{
    public UILabel content;
    public GameObject shield;
    public UISprite background;
    public Vector2 backgroundBorder = new Vector2(40, 40);
    public Vector2 shakeParams;

    private GroundLiveObject m_Follower;
    private float m_DurationTime;
    private float m_StartShowTime;
    private Vector3 m_Offset;
    private Queue textQueue;
    private bool showShield = false;
    
    void Update()
    {
        // While following, the label is repositioned each frame and hidden once its character dies
        // or is deactivated.
        if (m_Follower != null)
        {
            transform.position = TransformPosFromWorld2UI(m_Follower.transform.position + m_Offset);

            if (!m_Follower.IsAlived() || !m_Follower.gameObject.activeSelf)
            {
                HideText();
            }
        }
        // Hides once the duration has passed; plain ShowText allows 60 seconds.
        if (Time.time - m_StartShowTime > m_DurationTime)
        {
            HideText();
        }
    }

    public void Initialize(Queue textQueue)
    {
        this.textQueue = textQueue;
    }

    public void SetContent(string content, bool showshield, Color color)
    {
        this.content.text = content;
        this.content.color = color;
        this.showShield = showshield;
        if (background != null)
        {
            // With the default 40x40 border, a 100x30 label gets a 140x70 background.
            background.width = this.content.width + (int)backgroundBorder.x;
            background.height = this.content.height + (int)backgroundBorder.y;
        }
    }

    public void HideText()
    {
        gameObject.SetActive(false);
        // Returns this instance to the pool shared through Initialize.
        textQueue.Enqueue(this);
    }

    public void ShowText()
    {
        // Clears any previous follower so a plain text stays where it was placed.
        m_Follower = null;
        gameObject.SetActive(true);
        m_DurationTime = 60;
        m_StartShowTime = Time.time;
        if (shield != null)
        {
            // The shield state comes from the last SetContent call, so SetContent must come first.
            shield.gameObject.SetActive(showShield);
        }
    }

    public void ShowFollowText(GroundLiveObject caster, float time, Vector3 offset)
    {
        // ShowText runs first because it clears the follower and sets a 60 second duration, which
        // the next lines then override.
        ShowText();
        m_Follower = caster;
        m_DurationTime = time;
        m_StartShowTime = Time.time;
        m_Offset = offset;
        // Placed at once so the first visible frame is not at the previous position.
        transform.position = TransformPosFromWorld2UI(m_Follower.transform.position + offset);
    }

    public void ShowPKFollowText(GroundLiveObject caster, float time, Vector3 offset)
    {
        ShowText();
        m_Follower = caster;
        m_DurationTime = time;
        m_StartShowTime = Time.time;
        m_Offset = offset;

        transform.position = TransformPosFromWorld2PKUI(m_Follower.transform.position + offset);
    }

    public static Vector3 TransformPosFromWorld2UI(Vector3 pos)
    {
        // Casting to Vector2 drops the depth, so the UI camera maps the viewport point at zero
        // depth.
        var wpos = (Vector2) RootCamera.Instance().GetCharacterCamera().WorldToViewportPoint(pos);
        // Exact type match; any other UI manager is treated as PKControlUIManager.
        if (UIInterface.Instance.GetType() == typeof (ControlUIManager))
        {
            var uipos = (Vector2)((ControlUIManager)UIInterface.Instance).UICamera.ViewportToWorldPoint(wpos);
            return uipos;
        }
        else // PKControlUIManager
        {
            var uipos = (Vector2) ((PKControlUIManager) UIInterface.Instance).UICamera.ViewportToWorldPoint(wpos);
            return uipos;
        }
    }

    public static Vector3 TransformPosFromWorld2PKUI(Vector3 pos)
    {
        var wpos = (Vector2)RootCamera.Instance().GetCharacterCamera().WorldToViewportPoint(pos);

        // Assumes the current UI manager is PKControlUIManager.
        var uipos = (Vector2)((PKControlUIManager)UIInterface.Instance).UICamera.ViewportToWorldPoint(wpos);
        return uipos;
    }
}
