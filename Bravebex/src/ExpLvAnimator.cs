/*
 * Base for animating a level and experience bar. AniLv and AniExp are the values shown, TargetLv
 * and TargetExp are where they should end, and a subclass's Update steps the shown values toward
 * the target. SetEquipModel must be called first, because Update and AniExpRatio read the model.
 */
using UnityEngine;

abstract class ExpLvAnimator
{
    protected FendaTix.EquipModel _EquipModel;

    protected ExpLvAnimator()
    { }

    public int AniLv
    {
        get;
        protected set;
    }

    public int AniExp
    {
        get;
        protected set;
    }

    /// <summary>
    /// Fill of the bar at the shown level. For example, 50 against a level-up amount of 200 gives
    /// 0.25.
    /// </summary>
    public float AniExpRatio
    {
        get
        {
            return (float)AniExp / _EquipModel.GetLvUpExp(AniLv);
        }
    }

    protected int TargetExp = 0;
    protected int TargetLv = 0;

    public void SetEquipModel(FendaTix.EquipModel em)
    {
        _EquipModel = em;
    }

    public virtual void SetTarget(int lv, int exp)
    {
        TargetExp = exp;
        TargetLv = lv;
    }

    /// <summary>
    /// Snaps the shown and target values together, so IsAnimating becomes false at once. SetTarget
    /// moves only the target.
    /// </summary>
    public virtual void SetCurrent(int lv, int exp)
    {
        AniExp = TargetExp = exp;
        AniLv = TargetLv = lv;
    }

    public bool IsAnimating()
    {
        return (AniExp != TargetExp) || (AniLv != TargetLv);
    }

    public abstract void Update();
}
