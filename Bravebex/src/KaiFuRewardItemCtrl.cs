/*
 * Drives one day's entry in the KaiFu reward page: a day number, a ModelListCtrl listing that
 * day's reward models and counts, and two marker objects switched by SetState. The page calls
 * SetParams to fill the entry and SetState to mark it.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;

public class KaiFuRewardItemCtrl : MonoBehaviour {
    public enum State {
        eCollected,
        eNextDay,
        eNone
    }

    public ModelListCtrl m_ModelListCtrl;
    public UILabel m_Day;
    public GameObject m_State0;
    public GameObject m_State1;

    /// <summary>
    /// eCollected shows m_State1 and eNextDay shows m_State0; eNone hides both markers.
    /// </summary>
    public void SetState(State state) {
        switch (state) {
        case State.eCollected:
            m_State0.SetActive(false);
            m_State1.SetActive(true);
            break;

        case State.eNextDay:
            m_State0.SetActive(true);
            m_State1.SetActive(false);
            break;

        case State.eNone:
            m_State0.SetActive(false);
            m_State1.SetActive(false);
            break;
        }
    }

    public void SetParams(KaifuRewardPage page, int day, List<int> rewards, List<int> counts) {
        m_Day.text = day.ToString();

        // The list is reset before its page, models and counts are assigned, and Dirty is set
        // last, after every field is in place.
        m_ModelListCtrl.Reset();
        m_ModelListCtrl.HoldPage = page;
        m_ModelListCtrl.Models   = rewards;
        m_ModelListCtrl.Counts   = counts;
        m_ModelListCtrl.Dirty    = true;
    }
}
