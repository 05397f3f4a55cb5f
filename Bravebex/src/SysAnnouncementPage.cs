/*
 * Shows queued announcement texts one at a time. s_Contents is a static queue that any code can
 * fill, each entry is removed when shown, and the page goes back once the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class SysAnnouncementPage : BasePage
{
	public static SysAnnouncementPage Ins;

    public static List<string> s_Contents = new List<string>();
    public UILabel m_ContentLabel;
	
	public override void Awake()
	{
		base.Awake();
		Ins = this;
	}
	
	public override void OnEnter(PageEvent p)
	{
		base.OnEnter(p);
        ToNextAnnounement();
		Refresh(null);
	}

    /// <summary>
    /// Takes the front entry, or leaves null when none is left.
    /// </summary>
    private void ToNextAnnounement()
    {
        m_CurConnent = null;
        if(s_Contents.Count > 0)
        {
            m_CurConnent = s_Contents[0];
            s_Contents.RemoveAt(0);
        }
    }
	
	public override void Refresh(PageEvent p)
	{
		base.Refresh(p);
        m_ContentLabel.text = m_CurConnent;
	}
	
	public void OnButtonClicked()
	{
        ToNextAnnounement();
        if(m_CurConnent == null)
        {
            PageManager.GoBack(null);
        }
        else
        {
            Refresh(null);
        }
	}

    private string m_CurConnent = null;
}
