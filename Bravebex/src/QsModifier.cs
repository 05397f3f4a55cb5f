/// <summary>
/// Defines text-configured stat modifiers, each tagged with a modifier id from QsModID and an owner
/// id. ParseModifiers splits a "|"-separated list, and ParseModifier reads each "id:p0,p1,..."
/// entry, choosing the concrete subclass and checking the parameter count by id. Each subclass
/// pairs with a QsModifiable value type. Apply builds a new modified value from an origin value,
/// and Accumulate merges another modifier of the same kind into this one. Merging adds the
/// parameters, so several modifiers combine before Apply runs once.
/// </summary>
public abstract class QsModifier : IModifier
{
    public int ModId
    {
        get;
        private set;
    }

    public int OwnerId
    {
        get;
        private set;
    }

    /// <summary>
    /// The private parameterless constructor means every modifier must be built with both ids or
    /// copied from another modifier.
    /// </summary>
    private QsModifier() { }

    public QsModifier(int modId, int ownerId)
    {
        ModId = modId;
        OwnerId = ownerId;
    }

    public QsModifier(QsModifier copy)
    {
        ModId = copy.ModId;
        OwnerId = copy.OwnerId;
    }

    public abstract IModifier Clone();
    /// <summary>
    /// Implementations return a new value object and do not change origin.
    /// </summary>
    public abstract IModifiable Apply(IModifiable origin);
    //accumulate another modify to this
    public abstract void Accumulate(IModifier mod);

    //return debug description
    public virtual string DebugDesc()
    {
        string ret = string.Empty;
        ret += QsModID.getName(ModId) + "\t";
        // The owner id is looked up as a model first, then checked against two fixed lobby ids.
        // Otherwise the raw number is shown, and -1 is shown as "Unknown". For example, owner 555
        // with no model gives "Owner: 555" and a tab.
        FendaTix.IBaseModel model = FendaTix.ModelHub.Ins.GetModel<FendaTix.IBaseModel>(OwnerId);

        ret += "Owner: ";
        if (model != null)
        {
            ret += model.Name + "\t";
        }
        else if( OwnerId == 20100 )
        {
            ret += "Knight Lobby\t";
        }
        else if (OwnerId == 30100)
        {
            ret += "Pet Lobby\t";
        }
        else if (OwnerId != -1)
        {
            ret += OwnerId.ToString() + "\t";
        }
        else
            ret += "Unknown\n";
        return ret;
    }

    public static QsModifier[] ParseModifiers(string text, int ownerId)
    {
        QsModifier[] ret = null;
        // A lone "$" means no modifiers and gives an empty array. An empty string is not treated
        // this way; it goes to the split and then fails in ParseModifier.
        if (text.Equals("$"))
        {
            ret = new QsModifier[0];
        }
        else
        {
            // For example, "1:0.1,5|4:0.05,0.5" gives a Damage float modifier and a CriAtk
            // modifier. An entry that fails its count check is left as a null element in the
            // array.
            string[] mods = text.Split('|');
            ret = new QsModifier[mods.Length];
            for (int i = 0; i < mods.Length; i++)
            {
                ret[i] = QsModifier.ParseModifier(mods[i], ownerId);
            }
        }
        return ret;
    }

    public static QsModifier ParseModifier(string str, int ownerId)
    {
        // Each entry must contain a colon, or reading blocks[1] throws. The int.Parse and
        // float.Parse calls throw FormatException on bad numbers and use the current culture's
        // number format.
        string[] blocks = str.Split(':');
        int modId = int.Parse(blocks[0]);
        string[] pars = blocks[1].Split(',');
        switch (modId)
        {
            case QsModID.Damage:
            case QsModID.Health:
            case QsModID.ScoreGain:
            case QsModID.CoinGain:
            case QsModID.AirAtkGain:
            case QsModID.DamGainAfterDash:
            case QsModID.ShieldPerSeconds:
            case QsModID.ResurgenceHealth:
            case QsModID.KillScoreGain:
                {
                    // A wrong parameter count logs an error and breaks out, so the method returns
                    // null. For example, "1:0.1" has one value and yields null.
                    if (pars.Length != 2)
                    {
                        Debuger.LogError("Mod Params count not match.");
                        break;
                    }
                    else
                    {
                        return new QsFloatMod(modId, ownerId)
                        {
                            MulGain = float.Parse(pars[0]),
                            AddGain = float.Parse(pars[1])
                        };
                    }
                }
            case QsModID.KillDamGain:
                {
                    if (pars.Length != 3)
                    {
                        Debuger.LogError("Kill Dam Gain Mod Params count not match.");                        
                    }
                    else
                    {
                        return new QsKillGainMod(modId, ownerId)
                        {
                            param = new FendaTix.QsKillGainParam()
                            {
                                GainPerKillNum = int.Parse(pars[0]),
                                DamGain = float.Parse(pars[1]),
                                AccumNumMax = int.Parse(pars[2])
                            }
                        };
                    }
                }
                // The KillDamGain error path has no break inside its block, so it reaches this
                // break and then returns null.
                break;
            case QsModID.CriAtk:
                {
                    if (pars.Length != 2)
                    {
                        Debuger.LogError("Mod Params count not match.");
                        break;
                    }
                    else
                    {
                        return new QsCriAtkMod(modId, ownerId)
                        {
                            ProbGain = float.Parse(pars[0]),
                            DamGain = float.Parse(pars[1])
                        };
                    }
                }
            case QsModID.Rage:
                {
                    if (pars.Length != 2)
                    {
                        Debuger.LogError("Mod Params count not match.");
                        break;
                    }
                    else
                    {
                        return new QsRageMod(modId, ownerId)
                        {
                            GrowRatio = float.Parse(pars[0]),
                            LastTimeRatio = float.Parse(pars[1])
                        };
                    }
                }
            // Skill entries need exactly five values, and pars[0] to pars[2] fill the cooldown,
            // attack count and stun time additions.
            case QsModID.SkillJet:
            case QsModID.SkillDash:
            case QsModID.SkillSpecial:
            case QsModID.SkillSweep:
            case QsModID.SkillBreak:
                {
                    if (pars.Length != 5)
                    {
                        Debuger.LogError("Mod Params count not match.");
                        break;
                    }
                    else
                    {
                        return new QsSkillMod(modId, ownerId)
                        {
                            CoolDown_Add = float.Parse(pars[0]),
                            AttackCnt_Add = float.Parse(pars[1]),
                            StunTime_Add = float.Parse(pars[2]),
                        };
                    }
                }
            default:
                Debuger.LogError(string.Format("Unknown modifier : {0}", str));
                break;
        }
        // Reached by every failed or unknown entry, so callers must allow for null.
        return null;
    }
}

// Float value modifier
public class QsFloatMod : QsModifier
{
    public float MulGain;
    public float AddGain;

    public QsFloatMod(int modId, int ownerId) : base(modId, ownerId)
    {

    }

    public QsFloatMod(QsFloatMod copy) : base(copy)
    {
        MulGain = copy.MulGain;
        AddGain = copy.AddGain;
    }

    public override IModifier Clone()
    {
        return new QsFloatMod(this);
    }

    /// <summary>
    /// With a null origin the result is only AddGain, without the multiplier. Otherwise the result
    /// is (1 + MulGain) * (value + AddGain); for value 100, MulGain 0.2 and AddGain 10 that gives
    /// 1.2 * 110 = 132. A non-null origin must be a QsFloatValue.
    /// </summary>
    public override IModifiable Apply(IModifiable origin)
    {
        if (origin == null)
        {
            return new QsFloatValue(ModId, AddGain);
        }
        QsFloatValue ov = origin as QsFloatValue;
        QsFloatValue ret = new QsFloatValue(ov);
        ret.Value = (1 + MulGain) * (ret.Value + AddGain);
        return ret;
    }

    /// <summary>
    /// Gains are added, not compounded: merging MulGain 0.1 and 0.2 gives 0.3, so a value is scaled
    /// by 1.3 and not by 1.1 * 1.2 = 1.32. The argument must be a QsFloatMod.
    /// </summary>
    public override void Accumulate(IModifier mod)
    {
        QsFloatMod fm = mod as QsFloatMod;
        MulGain += fm.MulGain;
        AddGain += fm.AddGain;
    }

    public override string DebugDesc()
    {
        string ret = base.DebugDesc();
        ret += "Mul Gain : " + MulGain.ToString() + "\t Add Gain : " + AddGain.ToString() + "\n";
        return ret;
    }
}

//Critical attack modifiered --------------------------------------------------------------------------------
public class QsCriAtkMod : QsModifier
{
    public float ProbGain;
    public float DamGain;

    public QsCriAtkMod(int modId, int ownerId) : base(modId, ownerId)
    {

    }

    public QsCriAtkMod(QsCriAtkMod copy) : base(copy)
    {
        ProbGain = copy.ProbGain;
        DamGain = copy.DamGain;
    }

    public override IModifier Clone()
    {
        return new QsCriAtkMod(this);
    }

    /// <summary>
    /// Both gains are added to the origin's values. For example, ProbGain 0.1 on an origin of 0.05
    /// gives 0.15. The origin must be a QsCriAtkValue.
    /// </summary>
    public override IModifiable Apply(IModifiable origin)
    {
        QsCriAtkValue ov = origin as QsCriAtkValue;
        QsCriAtkValue ret = (ov.Clone() as QsCriAtkValue);
        ret.Value.ProbGain = ProbGain + ov.Value.ProbGain;
        ret.Value.DamGain = DamGain + ov.Value.DamGain;
        return ret;
    }

    public override void Accumulate(IModifier mod)
    {
        QsCriAtkMod cm = mod as QsCriAtkMod;
        ProbGain += cm.ProbGain;
        DamGain += cm.DamGain;
    }

    public override string DebugDesc()
    {
        string ret = base.DebugDesc();
        ret += "Prob Gain : " + ProbGain.ToString() + "\t Dam Gain : " + DamGain.ToString() + "\n";
        return ret;
    }
}
//rage -----------------------------------------------------------------
public class QsRageMod : QsModifier
{
    public float GrowRatio;
    public float LastTimeRatio;

    public QsRageMod(int modId, int ownerId) : base(modId, ownerId)
    {

    }

    public QsRageMod(QsRageMod copy) : base(copy)
    {
        GrowRatio = copy.GrowRatio;
        LastTimeRatio = copy.LastTimeRatio;
    }

    public override IModifier Clone()
    {
        return new QsRageMod(this);
    }

    /// <summary>
    /// GrowRatio is used twice: it scales HitGrow and is added to KillRatio. For example, GrowRatio
    /// 0.5 turns HitGrow 2 into 3 and KillRatio 1 into 1.5, and LastTimeRatio 0.5 turns a 4 s
    /// duration into 6 s.
    /// </summary>
    public override IModifiable Apply(IModifiable origin)
    {
        QsRageValue ov = origin as QsRageValue;
        QsRageValue ret = (ov.Clone() as QsRageValue);
        ret.Value.HitGrow = ov.Value.HitGrow * (1 + GrowRatio);
        ret.Value.KillRatio = ov.Value.KillRatio + GrowRatio;
        ret.Value.RageLastTime = ov.Value.RageLastTime * (1 + LastTimeRatio);

        return ret;
    }

    public override void Accumulate(IModifier mod)
    {
        QsRageMod rm = mod as QsRageMod;
        GrowRatio += rm.GrowRatio;
        LastTimeRatio += rm.LastTimeRatio;
    }

    public override string DebugDesc()
    {
        string ret = base.DebugDesc();
        ret += "Nature Grow : " + GrowRatio.ToString() + "\tLast Time" + LastTimeRatio.ToString() + "\n";
        return ret;
    }
}

//Kill damage gain ------------------------------------------------
public class QsKillGainMod : QsModifier
{
    public FendaTix.QsKillGainParam param;

    public QsKillGainMod(int modId, int ownerId) : base(modId, ownerId)
    {

    }

    public QsKillGainMod(QsKillGainMod copy) : base(copy)
    {
        param = new FendaTix.QsKillGainParam();
        param = copy.param;
    }

    public override IModifier Clone()
    {
        return new QsKillGainMod(this);
    }

    /// <summary>
    /// Any origin is ignored, and the result is always a fresh value built from this modifier's own
    /// param.
    /// </summary>
    public override IModifiable Apply(IModifiable origin)
    {
        //impossible to modify other modifier
        if( null != origin )
        {
            if (RuntimeGlobalVariables.IsDevModeEnable)
            {
                Debuger.LogError("Knight should not be a Kill Gain provider");
            }
        }            
        return new QsKillGainValue(ModId, param);
    }

    /// <summary>
    /// Merging changes nothing, so the modifier keeps its own param; in dev mode each attempt logs
    /// an error.
    /// </summary>
    public override void Accumulate(IModifier mod)
    {
        //kill gain modifiers are not accumulated
        if (RuntimeGlobalVariables.IsDevModeEnable)
        {
            Debuger.LogError("Kill Gain modifier is not accumulatable");
        }
    }

    public override string DebugDesc()
    {
        string ret = base.DebugDesc();
        ret += "Gain Per Kill Num :" + param.GainPerKillNum.ToString() + "\t";
        ret += "Dam Gain Percent :" + param.DamGain.ToString() + "\t";
        ret += "Accumulate Max Num :" + param.AccumNumMax.ToString() + "\n";
        return ret;
    }
}

//skill mod value --------------------------------------------

public class QsSkillMod : QsModifier
{
    public float CoolDown_Add;//addtive
    public float AttackCnt_Add;//addtive
    public float StunTime_Add;//addtive

    public QsSkillMod(int modId, int ownerId) : base(modId, ownerId)
    {

    }

    public QsSkillMod(QsSkillMod copy) : base(copy)
    {
        CoolDown_Add = copy.CoolDown_Add;
        AttackCnt_Add = copy.AttackCnt_Add;
        StunTime_Add = copy.StunTime_Add;
    }

    public override IModifier Clone()
    {
        return new QsSkillMod(this);
    }

    /// <summary>
    /// Only cooldown, attack count and stun time change, each by adding its _Add field. The other
    /// skill fields come unchanged from the clone.
    /// </summary>
    public override IModifiable Apply(IModifiable origin)
    {
        QsSkillValue ov = origin as QsSkillValue;
        QsSkillValue ret = (ov.Clone() as QsSkillValue);
        ret.Value.CoolDown = ov.Value.CoolDown + CoolDown_Add;
        ret.Value.AttackCnt = ov.Value.AttackCnt + AttackCnt_Add;
        ret.Value.StunTime = ov.Value.StunTime + StunTime_Add;
        return ret;
    }

    /// <summary>
    /// The three additions are summed, so two mods with CoolDown_Add -1 each give -2. The argument
    /// must be a QsSkillMod.
    /// </summary>
    public override void Accumulate(IModifier mod)
    {
        QsSkillMod sm = mod as QsSkillMod;
        CoolDown_Add += sm.CoolDown_Add;
        AttackCnt_Add += sm.AttackCnt_Add;
        StunTime_Add += sm.StunTime_Add;
    }

    public override string DebugDesc()
    {
        string ret = base.DebugDesc();
        ret += "Cool Down Add :" + CoolDown_Add.ToString() + "\t";
        ret += "Attack Cnt Add :" + AttackCnt_Add.ToString() + "\t";
        ret += "Stun Time Add :" + StunTime_Add.ToString() + "\n";
        return ret;
    }
}
