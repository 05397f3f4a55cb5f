/*
 * Read-only contracts for data models: one base of identity and display fields, plus small
 * optional interfaces a model can add for a maximum count, CompSource/CompTarget links, fixed
 * recycle or sell values, equipment and gem stats, and drop battle ids. Nothing here holds state.
 * Callers query the getters and methods, and implementers supply the values, including the
 * per-level equipment figures.
 */
namespace FendaTix
{
    public interface IBaseModel
    {
        int ProtoID { get; }
        QsType DataType { get; }
        bool Singleton { get; }
        string Name { get; }
        string Desc { get; }
        string UISpriteName { get; }
        string UISpriteSmall { get; }
        string UIFrameName { get; }
        int ColorGrade { get; }
        string Tag { get; }
    }

    public interface ICountableModel
    {
        int NumberMax { get; }
    }

    public interface IEndlessPropModel
    {
        // 生成对应预制体
        int InGamePrefabId { get; }
        int BagIndex { get; }
    }

    public interface ICompSourceModel
    {
        /// <summary>
        /// Repeats ProtoID from IBaseModel, so a class implementing both interfaces satisfies both
        /// with one public property.
        /// </summary>
        int ProtoID { get; }
        int CompTargetId { get; }
    }

    /// <summary>
    /// A source names a single target id, while a target lists its CompSource entries as an array.
    /// </summary>
    public interface ICompTargetModel
    {
        int ProtoID { get; }
        CompSource[] CompSources { get; }
    }

    public interface IConstRecycleExpModel
    {
        int ProtoID { get; }
        int ConstRecycleExp { get; }
    }

    public interface IConstSellPriceModel
    {
        int ProtoID { get; }
        int ConstSellPrice { get; }
    }

    public interface IEquipModel
    {
        int Quality { get; }
        int EquipSlotId { get; }

        // 回收返还
        int RecycleBaseExp { get; }
        int RecycleBaseCoin { get; }

        int EffectCnt { get; }
        string GetEffectName(int protoId);
        /// <summary>
        /// Takes a level and an index, whereas IGemModel's version takes only a protoId.
        /// </summary>
        string GetEffectValue(int level, int index);
        int GetRecycleExp(int level, int exp);

        /// <summary>
        /// Each per-level getter leaves the growth curve to the implementer.
        /// </summary>
        float GetDamage(int level);
        float GetHealth(int level);
        QsCriAtkParam GetCriAtk(int level);
        float GetRageRatio(int level);
        int GetLvUpCoin(int level);
        int GetLvUpExp(int level);
    }

    public interface IGemModel
    {
        int Level { get; }
        int GemSlotId { get; }

        QsModifier[] Modifiers { get; }

        int EffectCnt { get; }
        string GetEffectName(int protoId);
        string GetEffectValue(int protoId);
    }

    public interface IPickableModel
    {
        int[] DropBattleIds { get; }
    }
}
