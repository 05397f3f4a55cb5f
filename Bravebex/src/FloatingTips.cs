/*
 * Shows a tooltip at the last recorded touch or mouse position and hides it once every touch ends
 * on mobile, or when the left mouse button is released elsewhere. Callers call InitTouchPosition
 * before ShowText, because Show uses the stored position. Show places the tooltip in viewport
 * space, then shifts the frame and label sideways so the frame stays on screen.
 */
using UnityEngine;

public class FloatingTips : MonoBehaviour
{
    public Camera m_Camera;
    public GameObject m_Container;
    public UILabel m_Label;
    public UISprite m_Frame;

    public string m_Text;

    public static FloatingTips Ins;
    private Vector3 m_TouchPos;
    private bool Visible;

    private void Awake()
    {
        Ins = this;
        // The tooltip starts hidden.
        Hide();
    }

    private void Update()
    {
        if (!Visible)
            return;

        if(Application.platform == RuntimePlatform.Android || 
           Application.platform == RuntimePlatform.IPhonePlayer )
        {
            if(Input.touchCount == 0)
            {
                Hide();
            }
        }
        else
        {
            if(Input.GetMouseButtonUp(0))
            {
                Hide();
            }           
        }
    }

    public void SetText(string str)
    {
        m_Text = UIUtilities.ParseNewLine(str);
        m_Label.text = m_Text;
    }

    Vector3 GetTouchPosition()
    {
        if(Application.platform == RuntimePlatform.Android ||
           Application.platform == RuntimePlatform.IPhonePlayer )
        {
            // A touch position is a Vector2, so z becomes 0.
            if (Input.touchCount > 0)
                return Input.GetTouch(0).position;
            else
                return Vector3.zero;
        }
        else
        {
            return Input.mousePosition;
        }
    }

    void Show()
    {
        Visible = true;
        m_Container.SetActive(true);
        ResetTextPosition();
        Vector3 vpPos = m_TouchPos;
        // The pixel position is turned into a 0–1 viewport value and clamped; for example, x 640
        // on a 1280-wide screen gives 0.5.
        vpPos.x = Mathf.Clamp01(vpPos.x / Screen.width);
        vpPos.y = Mathf.Clamp01(vpPos.y / Screen.height);
        transform.position = m_Camera.ViewportToWorldPoint(vpPos);
        // The frame is updated first so its world corners reflect the new text and position.
        m_Frame.Update();
        // NGUI orders the corners bottom-left, top-left, top-right, bottom-right, so index 0 is
        // the lower-left and index 2 the upper-right.
        Vector3[] corners = m_Frame.worldCorners;
        Vector3 lowerLeft = m_Camera.WorldToViewportPoint(corners[0]);
        Vector3 topRight = m_Camera.WorldToViewportPoint(corners[2]);
        float moveX = 0.0f;
        // Left overflow is checked first, and only one side is corrected. The shift is the
        // world-space distance to move that edge onto the viewport border.
        if (lowerLeft.x < 0.0f)
        {
            lowerLeft.x = 0.0f;
            moveX = m_Camera.ViewportToWorldPoint(lowerLeft).x - corners[0].x;
        }
        else if (topRight.x > 1.0f)
        {
            topRight.x = 1.0f;
            moveX = m_Camera.ViewportToWorldPoint(topRight).x - corners[2].x;
        }
        m_Frame.transform.position += new Vector3(moveX, 0.0f, 0.0f);
        m_Label.transform.position += new Vector3(moveX, 0.0f, 0.0f);
    }

    void Hide()
    {
        Visible = false;
        m_Container.SetActive(false);
        ResetTextPosition();
    }

    /// <summary>
    /// Zeroes the local x and z of the label and frame and keeps y, so the sideways shifts from
    /// earlier Show calls do not add up.
    /// </summary>
    void ResetTextPosition()
    {
        // reset position
        m_Label.transform.localPosition = new Vector3(0.0f, m_Label.transform.localPosition.y, 0.0f);
        m_Frame.transform.localPosition = new Vector3(0.0f, m_Frame.transform.localPosition.y, 0.0f);
    }

    public void InitTouchPosition()
    {
        m_TouchPos = GetTouchPosition();
    }

    public void ShowText(string str)
    {
        SetText(str);
        Show();
    }
}
