//IModifiable impl
public abstract class QsModifiable : IModifiable
{
    /// <summary>
    /// Set only by the constructors, so a value keeps the id it was built with through every clone.
    /// </summary>
    public int ModId
    {
        get;
        private set;
    }

    public QsModifiable(int id) { ModId = id; }
    /// <summary>
    /// The copy constructor carries over only the id; each subclass copies its own payload.
    /// </summary>
    public QsModifiable(QsModifiable copy) { ModId = copy.ModId; }
    /// <summary>
    /// Modifiers apply changes to a clone, so each subclass must return a new object whose payload
    /// is not shared with the source.
    /// </summary>
    public abstract IModifiable Clone();

    public virtual string DebugDesc()
    {
        return string.Empty;
    }
}

//可变浮点型
public sealed class QsFloatValue : QsModifiable
{
    /// <summary>
    /// This is a public mutable field; QsFloatMod.Apply writes the modified result straight into it
    /// on its copy.
    /// </summary>
    public float Value;

    public QsFloatValue(int id, float init) : base(id)
    {
        Value = init;
    }

    public QsFloatValue(QsFloatValue copy) : base(copy)
    {
        Value = copy.Value;
    }

    public override IModifiable Clone()
    {
        return new QsFloatValue(this);
    }

    public override string DebugDesc()
    {
        return Value.ToString();
    }
}

/// <summary>
/// A value with an id and no payload. The init argument is accepted but not stored.
/// </summary>
public sealed class QsNullValue : QsModifiable
{
    public QsNullValue(int id, float init) : base(id)
    {
    }

    public QsNullValue(QsNullValue copy) : base(copy)
    {
    }

    public override IModifiable Clone()
    {
        return new QsNullValue(this);
    }

    public override string DebugDesc()
    {
        return "NULL";
    }
}

//可变暴击值
public sealed class QsCriAtkValue : QsModifiable
{
    public FendaTix.QsCriAtkParam Value;

    /// <summary>
    /// The parameter fields are copied one by one into Value instead of storing the argument
    /// itself.
    /// </summary>
    public QsCriAtkValue(int id, FendaTix.QsCriAtkParam param) : base(id)
    {
        Value.ProbGain = param.ProbGain;
        Value.DamGain = param.DamGain;
    }

    public QsCriAtkValue(QsCriAtkValue copy) : base(copy)
    {
        Value.ProbGain = copy.Value.ProbGain;
        Value.DamGain = copy.Value.DamGain;
    }

    public override IModifiable Clone()
    {
        return new QsCriAtkValue(this);
    }

    /// <summary>
    /// The debug text holds the two gains separated by a space, in the order ProbGain then DamGain.
    /// </summary>
    public override string DebugDesc()
    {
        return Value.ProbGain.ToString() + " " + Value.DamGain.ToString();
    }
}

//可变怒气值
public sealed class QsRageValue : QsModifiable
{
    /// <summary>
    /// Holds hit growth, kill ratio and rage duration, which QsRageMod.Apply scales or shifts.
    /// </summary>
    public FendaTix.QsRageParam Value;

    public QsRageValue(int id, FendaTix.QsRageParam param) : base(id)
    {
        Value.HitGrow = param.HitGrow;
        Value.KillRatio = param.KillRatio;
        Value.RageLastTime = param.RageLastTime;
    }

    public QsRageValue(QsRageValue copy) : base(copy)
    {
        Value.HitGrow = copy.Value.HitGrow;
        Value.KillRatio = copy.Value.KillRatio;
        Value.RageLastTime = copy.Value.RageLastTime;
    }

    public override IModifiable Clone()
    {
        return new QsRageValue(this);
    }

    public override string DebugDesc()
    {
        return Value.HitGrow.ToString() + " " + Value.KillRatio.ToString() + " " + Value.RageLastTime.ToString();
    }
}

//杀敌增伤
public sealed class QsKillGainValue : QsModifiable
{
    /// <summary>
    /// Holds the kill-gain parameters that QsKillGainMod.Apply places in a new value.
    /// </summary>
    public FendaTix.QsKillGainParam Value;

    public QsKillGainValue(int id, FendaTix.QsKillGainParam param) : base(id)
    {
        Value.GainPerKillNum = param.GainPerKillNum;
        Value.DamGain = param.DamGain;
        Value.AccumNumMax = param.AccumNumMax;
    }

    public QsKillGainValue(QsKillGainValue copy) : base(copy)
    {
        Value.GainPerKillNum = copy.Value.GainPerKillNum;
        Value.DamGain = copy.Value.DamGain;
        Value.AccumNumMax = copy.Value.AccumNumMax;
    }

    public override IModifiable Clone()
    {
        return new QsKillGainValue(this);
    }

    public override string DebugDesc()
    {
        return Value.GainPerKillNum.ToString() + " " + Value.DamGain.ToString() + " " + Value.AccumNumMax.ToString();
    }
}

//可变技能值
public sealed class QsSkillValue : QsModifiable
{
    public FendaTix.QsSkillParam Value;

    public QsSkillValue(int id, FendaTix.QsSkillParam param) : base(id)
    {
        // The parameter is rebuilt with its copy constructor, so later changes through this value
        // do not reach the caller's object.
        Value = new FendaTix.QsSkillParam(param);
    }

    public QsSkillValue(QsSkillValue copy) : base(copy)
    {
        // Clone goes through this constructor, so a cloned skill value has its own parameter
        // object.
        Value = new FendaTix.QsSkillParam(copy.Value);
    }

    public override IModifiable Clone()
    {
        return new QsSkillValue(this);
    }

    public override string DebugDesc()
    {
        return Value.CoolDown.ToString() + " " + Value.AttackCnt.ToString() + " "
            + Value.RatioGain.ToString() + " " + Value.BaseGain.ToString() + " " + Value.StunTime.ToString()
        + " " + Value.CriAtkProb.ToString() + " " + Value.CriAtkGain.ToString() + " " + Value.TriggerAtkProb.ToString()
        + " " + Value.TriggerAtkMinInterval.ToString() + " " + Value.TriggerAtkRatio.ToString();
    }
}
