using System;
using UnityEngine;

#region 关卡

    /// <summary>
    /// The explicit values are the stored integers, so renumbering changes what saved settings
    /// mean.
    /// </summary>
    public enum SlowMotionOption
    {
        /// <summary>
        /// 不慢镜头
        /// </summary>
        Never = 0,
        /// <summary>
        /// 总是慢镜头
        /// </summary>
        Always = 1,
        /// <summary>
        /// 只有击中敌人的时候慢镜头
        /// </summary>
        OnlyAfterHit = 2
    }

    /// <summary>
    /// Serializable lets Unity save and edit these struct fields when they are used as serialized
    /// fields.
    /// </summary>
    [Serializable]
    public struct SoundFX
    {
        public AudioItem FirstJump;
        public AudioItem SecondJump;
        public AudioItem Entrance;
        public AudioItem Prepare;
        public AudioItem Run;
        public AudioItem Die;
    }

    [Serializable]
    public struct BloodBarParams
    {
        /// <summary>
        /// 显示优先
        /// </summary>
        public int ShowPriority;
        /// <summary>
        /// 颜色数量
        /// </summary>
        public int ColorCount;
        /// <summary>
        /// 显示位置
        /// </summary>
        public float ShowPosition;
        /// <summary>
        /// 头像
        /// </summary>
        public string Portrait;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 等级
        /// </summary>
        public int Level;
    }

    [Serializable]
    public struct ExtraData
    {
        /// <summary>
        /// 额外怒气奖励倍率
        /// </summary>
        public float ExtraAngerAwardRatio;
        /// <summary>
        /// 额外得分倍率
        /// </summary>
        public float ExtraScoreRatio;
        /// <summary>
        /// 额外金币倍率
        /// </summary>
        public float ExtraCoinRatio;
    }    
    
    /// <summary>
    /// These values are implicit: Normal is 0, Invincible is 1 and Dead is 2. Inserting a member
    /// shifts the ones after it.
    /// </summary>
    public enum CasterState
    {
        Normal,
        Invincible,
        Dead
    }

    /// <summary>
    /// The explicit values keep the stored numbers fixed if members are reordered.
    /// </summary>
    public enum AttackType
    {
        /// <summary>
        /// 空攻击
        /// </summary>
        EmptyAttak = 0,
        /// <summary>
        /// 近战
        /// </summary>
        ShortAttak = 1,
        /// <summary>
        /// 远程
        /// </summary>
        RemoteAttak = 2
    }

#endregion
