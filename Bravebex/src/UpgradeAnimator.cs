/*
 * Animates an upgrade by rolling the bar level by level. When climbing, the bar fills to full and
 * wraps to zero on the next level. When falling, it drains to zero and wraps to full on the level
 * below. It stops at TargetExp on TargetLv. For example, Lv2 at 150 of 200 heading to Lv3 at 40
 * fills to 200, then shows Lv3 at 0 and grows to 40.
 */
using UnityEngine;

class UpgradeAnimator : ExpLvAnimator
{
    private float _ExpAniInterval = 0.2f;

    public UpgradeAnimator(float expSpd)
    {
        _ExpAniInterval = expSpd;
    }

    public override void Update()
    {
        // Goal for this frame: a full bar below the target level, zero above it, and TargetExp on
        // it.
        int tarExp = 0;
        if (TargetLv > AniLv)
        {
            tarExp = _EquipModel.GetLvUpExp(AniLv);
        }
        else if (TargetLv < AniLv)
        {
            tarExp = 0;
        }
        else
        {
            tarExp = TargetExp;
        }

        // 统一处理升级与降级...
        // 每次动画增量等于一满级经验值乘以单次动画的动画时长对基础动画时长的比值。
        int expInc = (int)(_EquipModel.GetLvUpExp(AniLv) * (Time.unscaledDeltaTime / _ExpAniInterval));
        if (expInc == 0)
        {
            expInc = 1;
        }
        if (tarExp > AniExp)
        {
            AniExp += expInc;
            AniExp = Mathf.Min(AniExp, tarExp);
        }
        else if (tarExp < AniExp)
        {
            AniExp -= expInc;
            AniExp = Mathf.Max(AniExp, tarExp);
        }

        // Reaching the goal on any level other than TargetLv performs the wrap. On TargetLv
        // nothing changes here, and IsAnimating becomes false.
        if (AniExp == tarExp)
        {
            if (TargetLv > AniLv)
            {
                AniLv++;
                AniExp = 0;
            }
            else if (TargetLv < AniLv)
            {
                AniLv--;
                AniExp = _EquipModel.GetLvUpExp(AniLv);
            }
        }
    }
}
