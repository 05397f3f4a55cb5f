/*
 * Shows one equipment item for sale and sells it on confirmation. PropAttached must be set to an
 * item that is both EquipData and ISellable before any refresh, because Refresh casts it to both.
 * OnComfirm sends the sell request. OnSellDone then leaves the page, plays the sound and shows the
 * sold tip.
 */
using UnityEngine;
using IxvaZo;

public class EquipSellPage : BasePage
{

    public UILabel m_EquipLevel;

    public UISprite m_EquipSprite;

    public UISprite m_EquipFrame;

    public UILabel m_CoinCostLabel;

    public UILabel m_PropName;

    public AudioItem m_SellSound;
    
    public IGameProperty PropAttached
    {
        get;
        set;
    }

    public static EquipSellPage Ins;

    /// <summary>
    /// Format string that takes the item name as {0}. A name such as "Sword" gives "Sword sold!".
    /// </summary>
    public string m_TipsText = "{0} sold!";

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (m_Dirty)
        {
            Refresh(null);
            m_Dirty = false;
        }
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        Refresh(null);
        // Refreshes at once, and Dirty asks OnUpdate for one more refresh.
        Dirty = true;
    }

    public void OnComfirm()
    {
        // The request identifies the item by prototype id and instance id.
        QsNetOperation qno = new OpPropSell(PropAttached.ProtoID, PropAttached.InsID);
        qno.Execute();
        m_PageManager.WaitOperation(qno, OnSellDone, true);
    }

    private void OnSellDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            m_PageManager.GoBack(new PageEvent(-1));
            SoundManager.PlayOnce(m_SellSound);
            // PropAttached is still read after GoBack to put its name in the tip.
            ShowTips(string.Format(m_TipsText, PropAttached.Name), false);
        }
        else
        {
            HandleCommonException(op, OnSellDone);
            return;
        }
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
        EquipData equip = PropAttached as EquipData;
        m_EquipSprite.spriteName = equip.UISpriteName;
        m_EquipFrame.spriteName = equip.UIFrameName;
        // The level is shown one higher than stored: Level 0 displays as "Lv1".
        m_EquipLevel.text = "Lv" + (equip.Level + 1).ToString();

        ISellable sell = PropAttached as ISellable;

        m_PropName.text = PropAttached.Name;
        m_CoinCostLabel.text = sell.SellPrice.ToString();

    }

}
