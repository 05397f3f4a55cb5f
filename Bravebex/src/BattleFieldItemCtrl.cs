/*
 * List entry for one battle field: the owner sets m_BattleAttached and m_HoldPage, then Start
 * hooks the button and draws the entry once. Refresh shows one of two variants, depending on
 * whether the field is enterable; a click shows a tip when the field is not enterable or has no
 * tickets, and otherwise pops BattleDetailPage with the field's ProtoID.
 */
using IxvaZo;
using FendaTix;
using UnityEngine;

public class BattleFieldItemCtrl : MonoBehaviour
{
    [HideInInspector]
    public BattleField m_BattleAttached;

    [HideInInspector]
    public BasePage    m_HoldPage;

    [System.Serializable]
    public struct BattleState
    {
        public GameObject Go;
        public UILabel NameLabel;
        public UILabel ChanceLeft;
        public UILabel ModeLabel;
        public UILabel ChapterLabel;
    }

    public BattleState m_EnterableItem;
    public BattleState m_InEnterableItem;

    public UIButton m_Button;

    public string m_OutOfTicketTips = "Out of tickets";
    public string m_InenterableTips = "Inenterable";
    void Start()
    {
        m_Button.onClick.Add(new EventDelegate(OnClicked));
        Refresh();
    }

    void Refresh()
    {
        // An entry with no field hides itself and stays hidden, because Refresh is called only
        // from Start.
        if (m_BattleAttached == null)
        {
            gameObject.SetActive(false);
            return;
        }

        m_EnterableItem.Go.SetActive(false);
        m_InEnterableItem.Go.SetActive(false);

        
        if (BattleUtilities.GetFieldEnterState(m_BattleAttached.ProtoID) != EEnterable.InEnterable)
        {
            m_EnterableItem.Go.SetActive(true);

            m_EnterableItem.NameLabel.text = m_BattleAttached.Name;

            // A value of -1 means no ticket limit and leaves the count empty; otherwise it reads
            // like (2/5) for 2 left out of 5 initial, with a 0 coloured red.
            int ticket = BattleUtilities.GetFieldTicket(m_BattleAttached.ProtoID);
            if(ticket == -1)
            {
                m_EnterableItem.ChanceLeft.text = string.Empty;
            }
            else
            {
                string ticketStr = ticket.ToString();
                if (ticket == 0)
                {
                    ticketStr = UIUtilities.ColorNumeric(ticketStr, global::UIUtilities.UIFontColor.Red);
                }
                m_EnterableItem.ChanceLeft.text = string.Format("({0}/{1})", ticketStr, m_BattleAttached.TicketCntInit);
            }
            m_EnterableItem.ModeLabel.text = m_BattleAttached.Mode.Name;
            m_EnterableItem.ChapterLabel.text = m_BattleAttached.Chapter.Name;
        }
        else
        {
            m_InEnterableItem.Go.SetActive(true);

            m_InEnterableItem.NameLabel.text = m_BattleAttached.Name;
            m_InEnterableItem.ChanceLeft.text = string.Empty;
            m_InEnterableItem.ModeLabel.text = m_BattleAttached.Mode.Name;
            m_InEnterableItem.ChapterLabel.text = m_BattleAttached.Chapter.Name;
        }
    }

    void OnClicked()
    {
        // Clicks are ignored until both the field and the holding page are set.
        if (m_BattleAttached == null || m_HoldPage == null)
        {
            return;
        }

        // The enter state is checked before tickets, so a locked field shows the inenterable tip
        // even when it also has no tickets.
        if (BattleUtilities.GetFieldEnterState(m_BattleAttached.ProtoID) == EEnterable.InEnterable)
        {
            m_HoldPage.ShowTips(m_InenterableTips, false);
        }
        else if(!BattleUtilities.HasFieldTicket(m_BattleAttached.ProtoID))
        {
            m_HoldPage.ShowTips(m_OutOfTicketTips, false);
        }
        else
        {
            m_HoldPage.PageManager.PopUp(BattleDetailPage.Ins, new BasePage.PageEvent(m_BattleAttached.ProtoID));
        }
    }
}
