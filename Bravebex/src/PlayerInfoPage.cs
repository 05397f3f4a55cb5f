/*
 * Shows the player's portrait, nickname, VIP badge and key count against the key cap, plus
 * countdowns to the next key and to a full stock. Refresh redraws everything on entry and whenever
 * the base page's dirty flag is set. OnUpdate also calls UpdateKeyTime every frame, so the
 * countdowns tick against the server timestamp.
 */
using System;
using IxvaZo;

public class PlayerInfoPage : BasePage
{
    public UISprite m_SpritePortrait;
    public UILabel m_LabelName;
    public UILabel m_LabelKeyNumber;
    public UILabel m_LabelNextKeyTime;
    public UILabel m_LabelAllKeyTime;

    public UnityEngine.GameObject m_KeyAutoIncGo;
    public UnityEngine.GameObject m_KeyFullGo;

    public static PlayerInfoPage Ins;

    public UISprite vipSprite;

    public override void Awake()
    {
        base.Awake();
        // The static instance points at whichever page instance ran Awake most recently.
        PlayerInfoPage.Ins = this;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (m_Dirty) {
            // The flag is cleared after the redraw, so Refresh runs once per change rather than on
            // every frame.
            Refresh(null);
            m_Dirty = false;
        }

        UpdateKeyTime();
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        Refresh(null);
    }

    public override void Refresh(BasePage.PageEvent p)
    {
        base.Refresh(p);

        m_SpritePortrait.spriteName = Player.Ins.PortraitSpriteName;
        m_LabelName.text = Player.Ins.NickName;
        m_LabelKeyNumber.text = string.Format(
            "{0}/{1}", Player.Ins.Asset.Key.Number, PlayerOptions.Ins.KeyIncMaxLimit);
        UpdateKeyTime();
    }

    private void UpdateKeyTime()
    {
        // When keys are full, the countdown block is hidden and the countdown labels are left
        // untouched.
        if (!Player.Ins.Asset.Key.IsKeyFull()) {
            m_KeyAutoIncGo.SetActive(true);
            m_KeyFullGo.SetActive(false);

            int nextKeyTime = Player.Ins.Asset.Key.NextKeyTime;
            m_LabelNextKeyTime.text = UIUtilities.ValueToString(
                nextKeyTime - QsTimeUtil.ServerTimeStamp,
                UIUtilities.NumericFormat.TimeSpan);

            // Each key after the next one needs a full interval, and then the time left for the
            // next key is added. Example: cap 10, 7 keys, 1800-second interval and 600 seconds
            // left gives (10-7-1)*1800 + 600 = 4200 seconds.
            int span = (PlayerOptions.Ins.KeyIncMaxLimit - Player.Ins.Asset.Key.Number - 1) *
                PlayerOptions.Ins.KeyIncInterval;
            span += nextKeyTime - QsTimeUtil.ServerTimeStamp;
            m_LabelAllKeyTime.text = UIUtilities.ValueToString(
                span, UIUtilities.NumericFormat.TimeSpan);
        } else {
            m_KeyAutoIncGo.SetActive(false);
            m_KeyFullGo.SetActive(true);
        }

        UpdateVipFlagSprite();
    }

    public void UpdateVipFlagSprite()
    {
        if (Player.Ins.VipLevel == 0)
        {
            vipSprite.enabled = false;
        }
        else
        {
            vipSprite.enabled = true;
        }

        // Level 3 gives the sprite name V3. At level 0 the sprite is hidden above.
        string spritename = "V" + Player.Ins.VipLevel;
        vipSprite.spriteName = spritename;
    }
}
