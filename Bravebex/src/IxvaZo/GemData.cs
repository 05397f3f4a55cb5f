/*
 * Pairs a gem prototype model with a held count and the highest count ever assigned, forwarding
 * level, slot, effect and modifier lookups to the model. EnoughForComposition fetches the
 * composition target the model names from ModelHub and compares the held count with that target's
 * requirement for this gem.
 */
using DataSim;
using UnityEngine;
using FendaTix;
using IxvaZo;

namespace IxvaZo {
    public class GemData : GameProperty, ICountable, IModifierProvider, IGemData {
        private GemModel Model;
        public GemData(GemModel model) {
            Model = model;
        }

        public override IBaseModel Prototype {
            get { return Model; }
        }

        public int NumberMax {
            get { return Model.NumberMax; }
        }

        int _Number;
        public int Number {
            get { return _Number ; }
            set {
                _Number = value;
                // HisAccNumber only grows: assigning 5 and then 2 leaves Number at 2 but
                // HisAccNumber at 5.
                UpdateHisAccNumber(value);
            }
        }

        public int GemSlotId {
            get { return Model.GemSlotId; }
        }

        public int Level {
            get { return Model.Level; }
        }

        public int GetEffectCnt()
        {
            return Model.EffectCnt;
        }

        public string GetEffectName(int index)
        {
            return Model.GetEffectName(index);           
        }

        public string GetEffectValue(int index)
        {
            return Model.GetEffectValue(index);
        }

        /// <summary>
        /// 拥有的宝石的数目
        /// </summary>
        public int HisAccNumber { get; set; }
        private void UpdateHisAccNumber(int num)
        {
            HisAccNumber = Mathf.Max(HisAccNumber, num);
        }

        public bool EnoughForComposition()
        {
            ICompTargetModel target = ModelHub.Ins.GetModel<ICompTargetModel>(Model.CompTargetId);
            // No target for the model's id means the gem cannot be combined.
            if (target == null)
            {
                return false;
            }
            // Only the first source entry whose SrcProtoID matches decides the result; with
            // SrcCount 3, Number 3 gives true and 2 gives false, and no match gives false.
            for (int i = 0; i < target.CompSources.Length; ++i)
            {
                if (target.CompSources[i].SrcProtoID == ProtoID)
                {
                    if (Number >= target.CompSources[i].SrcCount)
                    {
                        return true;
                    } 
                    else
                    {
                         return false;
                    }
                }
            }
            return false;
        }

        public IModifier GetModifier(int modId)
        {
            // Returns the first modifier with the id, or null when none matches.
            for (int i = 0; i < Model.Modifiers.Length; ++i)
            {
                if (Model.Modifiers[i].ModId == modId)
                {
                    return Model.Modifiers[i];
                }
            }
            return null;
        }
    }
}
