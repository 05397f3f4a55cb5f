/*
 * Tabbed battle-mode selection: while shown it turns off the background camera and forces the
 * menu's back button hidden, and it undoes both on hide. The entry tab comes from the event or
 * from the tab remembered in the session, each switch is written back to the session, and tab 1
 * needs every dependency of field 102001 completed.
 */
using IxvaZo;
using FendaTix;

public class BattleSelectPage : TabbedPage
{
    public static BattleSelectPage Ins;

    public BattleModeCtrl[] m_ModeCtrls;
    
    public string m_UnlockHardModeTip = "Pass {0} to unlock";

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }
    
    public override void OnShow()
    {
        UIActorCtrl.Ins.m_BackgroundCamera.enabled = false;
        PageManager.m_MenuPage.ForceHideBackButton = true;
        base.OnShow();
    }

    public override void OnHide()
    {
        UIActorCtrl.Ins.m_BackgroundCamera.enabled = true;
        PageManager.m_MenuPage.ForceHideBackButton = false;
        base.OnHide();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (m_Dirty)
        {
            foreach(BattleModeCtrl ctrl in m_ModeCtrls)
            {
                // A dirty page passes the flag on to every mode control and then clears its own.
                ctrl.MarkDirty();
            }

            m_Dirty = false;
        }
    }

    protected override int GetEnterTab(PageEvent p)
    {
        if (p != null && p.StringParam == "SelectTabIndex")
        {
            // m_DefaultTabIndex keeps the value chosen here, so once it is set, later entries
            // without the parameter reuse it instead of the session value.
            m_DefaultTabIndex = p.IntParam;
        }

        if (m_DefaultTabIndex == -1)
        {
            m_DefaultTabIndex = Player.Ins.Session.ViewModeTab;
        }
        return m_DefaultTabIndex;
    }

    protected override bool CanEnterTab(int tabIdx)
    {
        if (tabIdx == 1)
        {
            BattleField blc = ModelHub.Ins.GetModel<BattleField>(102001);
            foreach (int chapterId in blc.Dependencies)
            {
                BattleField cm = ModelHub.Ins.GetModel<BattleField>(chapterId);
                // The first incomplete dependency is named in the tip and blocks the switch.
                if (BattleUtilities.GetFieldEnterState(cm.ProtoID) != EEnterable.Completed)
                {
                    ShowTips(string.Format(m_UnlockHardModeTip, cm.Name), false);
                    return false;
                }
            }
        }
        return true;
    }

    protected override void OnTabSwitched(int fromIdx, int toIdx)
    {
        base.OnTabSwitched(fromIdx, toIdx);
        Player.Ins.Session.ViewModeTab = toIdx;
    }
}
