/*
 * Animates a preview that may cross several levels, using two states. ExpAni moves the bar toward
 * its goal at the shown level. Once the bar is there and a level change is still owed, LevelAni
 * steps the level by one per interval with a full bar, until the level returns to SourceLv or
 * reaches TargetLv. SetCurrent records SourceLv and restarts in ExpAni.
 */
using UnityEngine;
using FendaTix;

class PreviewAnimator : ExpLvAnimator
{
    private enum AniState
    {
        LevelAni,
        ExpAni
    }
    
    private float _LevelAniTime = 0f;
    private float _LevelAniInterval = 0.3f;
    private float _ExpAniInterval = 0.2f;

    private int SourceLv = 0;

    private AniState _State = AniState.ExpAni;

    /// <summary>
    /// levelInt is the seconds between level steps; expSpd is the seconds a full bar takes to fill.
    /// </summary>
    public PreviewAnimator(float levelInt, float expSpd)
    {
        _LevelAniInterval = levelInt;
        _ExpAniInterval = expSpd;
    }

    public override void SetCurrent(int lv, int exp)
    {
        base.SetCurrent(lv, exp);
        _State = AniState.ExpAni;
        SourceLv = lv;
    }

    public override void Update()
    {
        switch (_State)
        {
            case AniState.ExpAni:
                // Each frame the bar moves by the level-up amount times the frame's share of the
                // interval, with a minimum of 1. With an amount of 200 and a 0.02 s frame over 0.2
                // s, that is 20.
                int expInc = (int)(_EquipModel.GetLvUpExp(AniLv) * (Time.unscaledDeltaTime / _ExpAniInterval));
                if (expInc == 0)
                {
                    expInc = 1;
                }

                // When the target is above SourceLv, the goal is a full bar at the shown level;
                // otherwise it is TargetExp.
                int tarExp = TargetLv > SourceLv ? _EquipModel.GetLvUpExp(AniLv) : TargetExp;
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
                
                if (AniExp == tarExp && AniLv != TargetLv)
                {
                    _State = AniState.LevelAni;
                    // The large start time makes the first level step happen on the next Update,
                    // without waiting a full interval.
                    _LevelAniTime = 100000f;
                }
                break;

            case AniState.LevelAni:
                _LevelAniTime += Time.unscaledDeltaTime;
                if (_LevelAniTime > _LevelAniInterval)
                {
                    if (TargetLv > AniLv)
                    {
                        AniLv++;
                    }
                    else if (TargetLv < AniLv)
                    {
                        AniLv--;
                    }
                    _LevelAniTime = 0f;
                }
                // The bar is held full at each level passed.
                AniExp = _EquipModel.GetLvUpExp(AniLv);

                // Control goes back to ExpAni when the shown level returns to SourceLv, for
                // example when the preview target is lowered again, or reaches TargetLv.
                if (AniLv == SourceLv || AniLv == TargetLv)
                {
                    _State = AniState.ExpAni;
                }
                break;
        }
        
    }

}
