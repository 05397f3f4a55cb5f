/*
 * Turns the first touch on Android or iPhone, or the left mouse button elsewhere, into three kinds
 * of callbacks: clicks, horizontal slides and four-way swipes. Update runs ProcessInput only while
 * the assigned UICamera's event mask includes this object's layer. ProcessInput first updates the
 * press, current and start positions from this frame's input. It then derives the slide and swipe
 * events from those positions. All distance thresholds are fractions of Screen.width, so they
 * scale with the display.
 */
using UnityEngine;

public class SimpleGesture : MonoBehaviour
{
    public enum SwipeDir
    {
        Up,
        Down,
        Left,
        Right,
    }

    static SimpleGesture _instance;

    /// <summary>
    /// Finds the scene instance on first use and caches it; the lookup runs again only while the
    /// cached value is null.
    /// </summary>
    public static SimpleGesture Ins
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SimpleGesture>();
            }
            return _instance;
        }
    }

    public delegate void SwipedEvent(SwipeDir dir);

    public SwipedEvent OnSwiped;

    public enum SlidState
    {
        Start,
        Sliding,
        End,
    }

    public delegate void SlidEvent(SlidState state, float amount);

    public SlidEvent OnSlid;

    public delegate void ClickEvent(Vector2 screenPos);

    public ClickEvent OnClicked;

    /// <summary>
    /// Its eventReceiverMask decides whether this component reacts to input at all.
    /// </summary>
    public UICamera m_UICamera;

    /// <summary>
    /// Fractions of Screen.width; with a width of 1080, the default 0.1 means a 108 pixel move. The
    /// vertical threshold is also scaled by width, not height.
    /// </summary>
    public float m_HorizonaSwipeThreshold = 0.1f;
    public float m_VerticalSwipeThreshold = 0.1f;

    /// <summary>
    /// A release counts as a click when it lands within this fraction of Screen.width from the
    /// press, for example 10.8 pixels at width 1080. Twice this distance must be covered before
    /// sliding reports amounts.
    /// </summary>
    public float m_ClickThreshold = 0.01f;

    bool m_TouchHold;

    /// <summary>
    /// Set once a swipe on that axis has fired, so each axis fires at most once per press.
    /// </summary>
    bool m_HorizonalSwiped;
    bool m_VerticalSwiped;

    bool m_SlidStarted;
    /// <summary>
    /// False between the press and the moment the pointer first moves past the slide dead zone.
    /// </summary>
    bool m_SlidReallyStarted;

    Vector2 m_StartPosition;
    Vector2 m_CurPosition;
    /// <summary>
    /// Press position stays fixed for the click test, while start position is moved once sliding
    /// begins.
    /// </summary>
    Vector2 m_PressPosition;

	void Update()
	{
        if ((m_UICamera.eventReceiverMask.value & (1 << gameObject.layer)) != 0)
        {
            ProcessInput();
        }
	}

    void ProcessInput()
    {
        // Only touch index 0 is read; stationary touches change nothing.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    m_TouchHold = true;
                    m_HorizonalSwiped = false;
                    m_VerticalSwiped = false;

                    m_SlidStarted = true;
                    m_SlidReallyStarted = false;
                    m_PressPosition = m_CurPosition = m_StartPosition = touch.position;
                    if (OnSlid != null)
                        OnSlid(SlidState.Start, 0);
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    m_TouchHold = false;
                    m_SlidStarted = false;
                    m_SlidReallyStarted = false;

                    if (OnSlid != null)
                        OnSlid(SlidState.End, 0);

                    if (OnClicked != null && Vector2.Distance(m_PressPosition, touch.position) < m_ClickThreshold * Screen.width)
                    {
                        OnClicked(touch.position);
                    }
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    m_CurPosition = touch.position;
                }
            }
            else
            {
                m_TouchHold = false;
                m_SlidStarted = false;
                m_SlidReallyStarted = false;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_TouchHold = true;
                m_HorizonalSwiped = false;
                m_VerticalSwiped = false;

                m_SlidStarted = true;
                m_SlidReallyStarted = false;
                // Setting all three positions to the press point means the slide and swipe checks
                // see zero movement on this frame.
                m_PressPosition = m_CurPosition = m_StartPosition = Input.mousePosition;
                if (OnSlid != null)
                    OnSlid(SlidState.Start, 0);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                m_TouchHold = false;
                m_SlidStarted = false;
                m_SlidReallyStarted = false;

                if (OnSlid != null)
                    OnSlid(SlidState.End, 0);

                if (OnClicked != null && Vector2.Distance(m_PressPosition, Input.mousePosition) < m_ClickThreshold * Screen.width)
                {
                    OnClicked(Input.mousePosition);
                }
            }
            else if (Input.GetMouseButton(0))
            {
                m_CurPosition = Input.mousePosition;
            }
        }

        // Slid event.
        if (m_SlidStarted && OnSlid != null)
        {
            if (m_SlidReallyStarted)
            {
                OnSlid(SlidState.Sliding, m_CurPosition.x - m_StartPosition.x);
            }
            else
            {
                // Dead zone of twice the click threshold, 21.6 pixels at width 1080. Once it is
                // crossed, the start position is rebased to the current point, so Sliding amounts
                // and later swipe distances are measured from there, not from the press.
                if (Vector2.Distance(m_StartPosition, m_CurPosition) >= m_ClickThreshold * Screen.width * 2)
                {
                    m_StartPosition = m_CurPosition;
                    m_SlidReallyStarted = true;
                }
            }
        }

        // Swipe event.
        if (m_TouchHold)
        {
            if (!m_HorizonalSwiped)
            {
                float dx = m_CurPosition.x - m_StartPosition.x;
                if (dx < -m_HorizonaSwipeThreshold * Screen.width)
                {
                    if (OnSwiped != null)
                        OnSwiped(SwipeDir.Left);
                    m_HorizonalSwiped = true;
                }
                else if (dx > m_HorizonaSwipeThreshold * Screen.width)
                {
                    if (OnSwiped != null)
                        OnSwiped(SwipeDir.Right);
                    m_HorizonalSwiped = true;
                }
            }
            if (!m_VerticalSwiped)
            {
                float dy = m_CurPosition.y - m_StartPosition.y;
                if (dy < -m_VerticalSwipeThreshold * Screen.width)
                {
                    if (OnSwiped != null)
                        OnSwiped(SwipeDir.Down);
                    m_VerticalSwiped = true;
                }
                else if (dy > m_VerticalSwipeThreshold * Screen.width)
                {
                    if (OnSwiped != null)
                        OnSwiped(SwipeDir.Up);
                    m_VerticalSwiped = true;
                }
            }
        }
    }
}
