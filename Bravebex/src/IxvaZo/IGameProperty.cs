/*
 * Contracts for game items and their modifiers. IGameProperty exposes read-only ids, type, display
 * names, sprites, colour grade and tag, plus hooks for being added to or removed from an asset.
 * Owners and providers look up modifiers, effects and parameters by id, some of them filtered by a
 * mask. IValueBinder turns a bind string into an int and can be reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxvaZo
{
    public interface IGameProperty
    {
        int ProtoID
        {
            get;
        }

        int InsID
        {
            get;
        }        

        QsType DataType
        {
            get;
        }

        string Name
        {
            get;
        }

        string Desc
        {
            get;
        }

        string UISpriteName
        {
            get;
        }

        string UISpriteSmall
        {
            get;
        }

        string UIFrameName
        {
            get;
        }

        int ColorGrade
        {
            get;
        }

        string Tag
        {
            get;
        }

        void OnAddToAsset();
        void OnRemoveFromAsset();
    }

    public interface IModifiableOwner
    {
        IModifiable GetModifiable(int modId);
        IEnumerable<IModifier> GetAllModifiers(int modId, int mask);
    }

    public interface IModifierProvider
    {
        IModifier GetModifier(int modId);

        int GetEffectCnt();
        string GetEffectName(int protoId);
        string GetEffectValue(int protoId);
    }

    public interface IParamProvider
    {
        QsParam GetParam(int id);

        ICollection<QsParamModifier> GetParamModifiers(int id, int mask);
    }

    public interface IValueBinder
    {
        int GetIntValue(string bindStr);
        void Reset();
    }

    /// <summary>
    /// IEndlessPropData pairs an in-game prefab id with a bag index; IGemData pairs a level with a
    /// gem slot id.
    /// </summary>
    public interface IEndlessPropData
    {
        int InGamePrefabId { get; }
        int BagIndex { get; }
    }

    public interface IGemData
    {
        int Level { get; }
        int GemSlotId { get; }
    }
}
