/*
 * Edits the player's nickname. The field can be filled from a local random name generator or from
 * a name the server generates through an operation. OnRenameClicked rejects a candidate locally
 * before any request is sent. Otherwise it sends a rename operation, and OnRenameDone maps the
 * server's RetCode to one of the tip strings. On success it goes back to the previous page.
 */
using System;
using IxvaZo;
using GHWTracker;

public class PlayerRenamePage : BasePage
{
    public UIInput m_InputName;

    public static PlayerRenamePage Ins;

    /// <summary>
    /// Tip texts are public fields, so Unity serializes them and the scene can override these
    /// defaults.
    /// </summary>
    public string m_EmptyTip = "Empty";
    public string m_DuplicatedTip = "Duplicated";
    public string m_InvalidTip = "Invalide";
    public string m_TooLongTip = "Too Long";
    public string m_ForbiddenWordTip = "Forbidden Word";
    public string m_SuccessTip = "Success";

    public override void Awake()
    {
        base.Awake();
        PlayerRenamePage.Ins = this;
    }
    
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (m_Dirty) {
            Refresh(null);
            m_Dirty = false;
        }
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        Refresh(null);
        // Runs after Refresh so the field always opens holding the current nickname.
        m_InputName.value = Player.Ins.NickName;
    }

    public override void Refresh(BasePage.PageEvent p)
    {
        base.Refresh(p);
    }

    public void OnGenNameClicked()
    {
        m_InputName.value = NameDataConf.Ins.RandomName();
    }

    public void OnServerGenNameClicked()
    {
        IOperation op = new OpPlayerGenName();
        op.Execute();
        WaitOperation(op, OnGenNameDone, true);
    }

    private void OnGenNameDone(IOperation op)
    {
        if (op.Result.IsAllRight) {
            // The cast gives access to the name the server returned.
            OpPlayerGenName nameOp = op as OpPlayerGenName;
            m_InputName.value = nameOp.Name;
        } else {
            HandleCommonException(op, OnGenNameDone);
            return;
        }
    }

    public void OnRenameClicked()
    {
        // Trimming means surrounding spaces neither count as a change nor get sent. The
        // unchanged-name check runs first, so resubmitting the current name shows the duplicated
        // tip. Only after that is a blank result caught as empty.
        string newName = m_InputName.value.Trim();
        if (newName.Equals(Player.Ins.NickName)) {
            ShowTips(m_DuplicatedTip, false);
            return;
        }

        if (string.IsNullOrEmpty(newName)) {
            ShowTips(m_EmptyTip, false);
            return;
        }

        if (UIUtilities.FindForbiddenWord(newName) != null) {
            ShowTips(m_ForbiddenWordTip, false);
            return;
        }

        // This rejection also clears the field, unlike the earlier checks, and it reuses the
        // forbidden-word tip.
        if (UIUtilities.ContainsChineseCharacters(newName)) {
            ShowTips(m_ForbiddenWordTip, false);
            m_InputName.value = string.Empty;
            return;
        }

        QsNetOperation op = new OpPlayerRename(newName);
        op.Execute();
        WaitOperation(op, OnRenameDone, true);
    }

    private void OnRenameDone(IOperation op)
    {
        if (op.Result.IsAllRight) {
            OpPlayerRename renameOp = op as OpPlayerRename;
            // Codes 0 to 4 each have a tip, with 0 meaning success. Any other code shows nothing
            // and keeps the page open.
            switch (renameOp.RetCode) {
                case 0:
                    //Tracker success
                    ChannelSDKManage.Tracker.TrackUserInfoUpdate(UserInfoType.Name, m_InputName.value);
                    ShowTips(m_SuccessTip, false);
                    m_PageManager.GoBack(new BasePage.PageEvent(-1));
                    break;
                case 1:
                    ShowTips(m_DuplicatedTip, false);
                    break;
                case 2:
                    ShowTips(m_InvalidTip, false);
                    break;
                case 3:
                    ShowTips(m_TooLongTip, false);
                    break;
                case 4:
                    ShowTips(m_ForbiddenWordTip, false);
                    break;
                default:
                    break;
            }
        } else {
            HandleCommonException(op, OnRenameDone);
            return;
        }
    }
}
