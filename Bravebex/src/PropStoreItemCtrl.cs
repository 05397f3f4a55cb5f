/*
 * Drives one purchasable row in a store grid. The store page fills in the trade data. Start draws
 * the row once and realigns the grid. Update calls Refresh every frame, but Refresh only redraws
 * while _Dirty is set, which is true at creation and after each successful purchase. Target id
 * 71000 is shown from the player's first endless bag slot and bought with OpInfinitePropBuy; any
 * other target is shown from its EndlessPropData and bought through TradeData.MakeDeal.
 */
using IxvaZo;
using UnityEngine;

public class PropStoreItemCtrl : MonoBehaviour
{
    public UISprite m_Icon;
    public UILabel m_Price;
    public UILabel m_Desc;
    public UILabel m_Count;
    public UISprite m_BgFrame;
    public GameObject m_CountFrame;
    public GameObject m_NorMalFrame;
    public GameObject m_HeightLightFrame;
    public string m_TipsMessage;

    [HideInInspector]
    public UIGrid m_GridAligner;
    [HideInInspector]
    public BasePage m_StorePage;
    [HideInInspector]
    public PropStoreType m_TradeType;
    [HideInInspector]
    public TradeData m_PropTrade; 

    /// <summary>
    /// Starts true so the first Refresh draws. It is cleared on drawing and set again in
    /// OnOperationDone.
    /// </summary>
    private bool _Dirty = true;
    public bool Dirty { get { return _Dirty; } }

    private void Start()
    {
        // A row without trade data is never drawn, and OnButtonBuy ignores it too.
        if (m_PropTrade == null)
            return;

        Refresh();
        m_GridAligner.Reposition();
    }

    private void Refresh()
    {
        if (!_Dirty)
        {
            return;
        }

        _Dirty = false;

        // default set 
        m_NorMalFrame.SetActive(false);
        m_HeightLightFrame.SetActive(false);
        if (m_PropTrade.TarId == 71000)
        {
            // endless mode prop
            m_Price.text = m_PropTrade.SrcCnt.ToString();
            m_Icon.spriteName = m_PropTrade.UISpriteName;
            EndlessPropData epd_first = Player.Ins.Asset.GetEndlessPropByBagIndex(0);
            if (epd_first != null) // slot one have prop
            {
                m_CountFrame.SetActive(true);
                m_Count.text = "1";
                m_HeightLightFrame.SetActive(true);
                m_Desc.color = Color.white;
                m_Desc.text = epd_first.Desc.ToString();
                
            }
            else
            {
                m_CountFrame.SetActive(false);
                m_NorMalFrame.SetActive(true);
                m_Desc.text = m_PropTrade.Name.ToString();
            }
        }
        else // prop store page
        {
            m_NorMalFrame.SetActive(true);
            m_Price.text = m_PropTrade.SrcCnt.ToString();
            // Expects the player's assets to hold an EndlessPropData for this target id.
            EndlessPropData ep = Player.Ins.Asset.GetObject<EndlessPropData>(m_PropTrade.TarId);
            m_Desc.text = ep.Desc;
            m_Icon.spriteName = ep.UISpriteName;
            // A zero count hides the count badge instead of showing 0.
            if(ep.Number == 0)
            {
                m_CountFrame.SetActive(false);
            }
            else
            {
                m_CountFrame.SetActive(true);
                m_Count.text = ep.Number.ToString();
            }
           
        }
    }

    void Update()
    {
        Refresh();
    }

    public void OnButtonBuy()
    {
        if (m_PropTrade == null)
            return;

        if (m_PropTrade.TarId == 71000)
        {
            QsNetOperation opBuy = new OpInfinitePropBuy(m_PropTrade);
            opBuy.Execute();
            // The store page waits for the purchase and calls OnOperationDone when it finishes.
            m_StorePage.WaitOperation(opBuy, OnOperationDone, true);
        }
        else
        {
            QsNetOperation opBuy = new TradeData.MakeDeal(m_PropTrade);
            opBuy.Execute();
            m_StorePage.WaitOperation(opBuy, OnOperationDone, true);
        }
    }

    private void OnOperationDone(IOperation op)
    {
        if (op.Result.HasError)
        {
            // On failure the page's common handler runs, with this method passed as its completion
            // callback.
            m_StorePage.HandleCommonException(op, OnOperationDone);
            return;
        }
        UITweener t = m_CountFrame.GetComponent<UITweener>();
        // Resetting first makes the count tween replay from its start on every purchase.
        t.ResetToBeginning();
        t.PlayForward();
        TipsBox.Show(m_TipsMessage, false);
        // Marks the row for redrawing on the next Update, which picks up the new count.
        _Dirty = true;
    }

}
