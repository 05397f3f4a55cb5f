/*
 * Fills an activity title row: the start and end times go into one label as "yyyy/MM/dd HH:mm -
 * yyyy/MM/dd HH:mm", and the description into another.
 */
using UnityEngine;
using IxvaZo;

public class ActivityTitleItemCtrl : MonoBehaviour {
    public UILabel m_CountDown;
    public UILabel m_Desc;
	public void Awake (){
	}

    public void Init (System.DateTime startTime, System.DateTime endTime, string desc) {
        string timeDistance = string.Format("{0} - {1}", startTime.ToString("yyyy/MM/dd HH:mm"), endTime.ToString("yyyy/MM/dd HH:mm"));
        m_CountDown.text = timeDistance;
        m_Desc.text = desc;
    }
}
