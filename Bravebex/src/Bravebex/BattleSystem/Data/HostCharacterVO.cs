/*
 * Inspector data for the player-controlled character, extending the caster settings with front
 * checks, jump curves and effects, dash and death timings, slow motion, camera shakes, sounds and
 * a mount object.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
    public class HostCharacterVO : SkillCasterVO
    {
        public LayerMask m_FrontCheckLayer;
        public float m_FrontCheckDistance = 1.0f;
        public Poolable m_JumpEffect;
        public Poolable m_JumpOnGroundEffect;
        public Poolable m_SecondJumpEffect;

        public AnimationCurve m_JumpCurve;
        public float m_JumpCurveScale = 7.0f;
        public AnimationCurve m_SecondJumpCurve;
        public float m_SecondJumpCurveScale = 7.0f;

        public Vector2 m_DeadLine = new Vector2(-20.0f, 0);
        public Vector3 m_SpawnPos = new Vector3(2.810255f, 3.611919f, 0);

        public GameObject m_TrailEffect;
        public float m_ComboMaxInterval = 1.0f;
        public GameObject m_ZapEffect;
        public GameObject m_DashCameraAnim;
        public float m_DashDurationTime = 2.0f;
        public float m_DashCameraEndTime = 1.0f;
        public float m_DeadGlobalSpeed = 0.7f;
        public float m_DeadGameOverDelay1 = 1.5f;
        public float m_DeadGameOverDelay2 = 0.5f;
        public float m_ExtraDashingPushDistance = 0.5f;
        public float m_ExtraJetingPushDistance = 1.0f;
        public float m_ExtraWhirlingPushDistance = 1.0f;

        public SoundFX m_SoundFX;

        public Vector2 m_AutoRecoverSpeedFactor = new Vector2(2.5f, 6);

        public Vector3 m_DeadCameraShake;
        public Vector3 m_WoundCameraShake;
        /// <summary>
        /// The sprite is referenced by name as a string, so renaming the sprite asset requires this
        /// value to change too.
        /// </summary>
        public string m_SpecialSkillSprite = "SkillWhirl";

        public float m_DieSlowMotionDuration = 1;
        public float m_DieSlowMotionScale = 0.1f;

        public GameObject m_Mounts = null;                  // 坐骑

        /// <summary>
        /// Hidden in the Inspector, so it cannot be set by hand there and has to be assigned from
        /// code.
        /// </summary>
        [HideInInspector]
        public Bravebex.BattleSystem.Model.ThornAttackMO m_ThornAttack;
    }
}
