/*
 * Runtime model for a basic AI enemy that moves along x with the scrolling ground. OnAwake casts
 * the caster's value object to a BaseAIVO. OnStart resets the entrance flag, the move speed and a
 * randomized push offset. Each OnUpdate fires the entrance once the enemy crosses an x threshold
 * and runs the break-parry trigger test. OnMove asks the battle controller for a push position,
 * lets AdjustPos push the enemy forward when that position is ahead, then computes a layer delta
 * from the ground layer speed and a relative speed and shifts the enemy left by it.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Model.AI
{
    public class BaseAIMO : SkillCasterMO
    {
        [System.NonSerialized]
        private Bravebex.BattleSystem.Data.BaseAIVO vo;

        protected float m_MoveSpeed;
        protected float m_EntranceTime;

        private NumericalData.BaseAIData m_BaseAIData;

        private bool m_EntranceTriggered;

        private float m_GetPushedPosition;                      // 外部顶价值
        private float m_GetPushedOffsetInternel;                // 外部顶价 偏移 针对怪物大小
        protected float relativeSpeed;                          //小怪相对移动

        public BaseAIMO()
        {
        }

        /// <summary>
        /// Grounds the enemy and resets its speed from the value object; vo is set in OnAwake, so
        /// this must run after Awake.
        /// </summary>
        public void InitializePosition()
        {
            SnapToGround();
            SetMoveSpeed(vo.m_MoveSpeed);
        }

        public void SetMoveSpeed(float v)
        {
            m_MoveSpeed = v;
        }
        public float GetMoveSpeed()
        {
            return m_MoveSpeed;
        }

        /// <summary>
        /// Dust is emitted only while the enemy is alive and grounded.
        /// </summary>
        protected override bool CanEmitDust()
        {
            if (!IsAlived())
            {
                return false;
            }
            return m_Grounded;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // vo is null if the value object is not a BaseAIVO, and every later use of vo assumes
            // that it is one.
            vo = skillValueObject as Bravebex.BattleSystem.Data.BaseAIVO;
        }

        protected override void OnStart()
        {
            fastbody.Kinematic = false;
            base.OnStart();

            if (vo.m_BreakAimEffect != null)
            {
                vo.m_BreakAimEffect.SetActive(false);
            }

            m_EntranceTriggered = false;
            m_MoveSpeed = vo.m_MoveSpeed;

            // Random extra offset drawn on each start; for example, an offset of 1 and a rand of
            // 0.5 give a value between 1 and 1.5.
            m_GetPushedOffsetInternel = vo.m_GetPushedOffset + UnityEngine.Random.Range(0, vo.m_GetPushedOffsetRand);

            // Moves the enemy under the spawner's default root when it was parented elsewhere.
            if (transform.parent != PoolSpawner.DefaultRoot)
            {
                transform.parent = PoolSpawner.DefaultRoot;
            }
        }

        protected override void OnUpdate()
        {
            // The entrance fires once, on the first update where x is below m_EntrancePosition;
            // OnStart clears the flag, so a restarted instance can fire it again.
            if (!m_EntranceTriggered)
            {
                if (transform.position.x < vo.m_EntrancePosition)
                {
                    OnEntrance();
                    m_EntranceTriggered = true;
                }
            }

            ((BreakParryTrigger)BreakTrigger.Instance).OnTriggerTest(this);

            base.OnUpdate();
        }

        /// <summary>
        /// The target x for the transform is xpos minus the per-start offset, plus the distance
        /// from the body's left edge to the transform. If that target is ahead (greater x), the
        /// body moves toward it by push × deltaTime × 10. For example, a gap of 0.5 at a deltaTime
        /// of 0.02 gives 0.1 this frame. Returns true only when a push happened.
        /// </summary>
        protected bool AdjustPos(float xpos)
        {
            float delta = transform.position.x - fastbody.bounds.min.x;
            m_GetPushedPosition = xpos - m_GetPushedOffsetInternel + delta;

            float push = m_GetPushedPosition - transform.position.x;

            if (push > 0)
            {
                fastbody.position += new Vector2(push * Time.deltaTime * 10, 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same target x as AdjustPos, but nothing is moved; y and z are kept from the transform.
        /// </summary>
        public UnityEngine.Vector3 GetPushTargetPosition(float xpos)
        {
            UnityEngine.Vector3 ret = transform.position;
            float delta = transform.position.x - fastbody.bounds.min.x;
            ret.x = xpos - m_GetPushedOffsetInternel + delta;
            return ret;
        }

        protected override void OnMove()
        {
            relativeSpeed = m_MoveSpeed; //小怪相对移动
            // The push position is read from the battle controller every move step.
            float getPushedPos = Bravebex.BattleSystem.Controller.BattleInfoCtl.GetPushPosition();

            if (AdjustPos(getPushedPos))
            {
                relativeSpeed = -GetLayerGlobalSpeed();
            }

            // Dead enemies pass 0 as the relative speed; a positive delta moves the enemy left.
            float delta = Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), IsAlived() ? relativeSpeed : 0);
            transform.position += new Vector3(-delta, 0);

            // When the enemy moved left this frame, the dust effect is offset to local x -1;
            // otherwise it is centered.
            if (delta > 0)
            {
                if (m_DustEffect != null)
                {
                    m_DustEffect.transform.localPosition = new UnityEngine.Vector3(-1, 0, 0);
                }
            }
            else if (m_DustEffect != null)
            {
                m_DustEffect.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Overrides the base late update with an empty body, so no base late-update work runs for
        /// this enemy.
        /// </summary>
        protected override void OnLateUpdate()
        {

        }

        /// <summary>
        /// Handles two animation-event sound names, matched exactly, and passes any other name to
        /// the base handler.
        /// </summary>
        public override void OnSound(AnimationEvent e)
        {
            if (e.stringParameter.Equals("PrepareSound"))
            {
                SoundManager.PlayOnce(vo.m_SoundFX.PrepareSound);
            }
            else if (e.stringParameter.Equals("RunningSound"))
            {
                SoundManager.PlayOnce(vo.m_SoundFX.RunningSound);
            }
            else
            {
                base.OnSound(e);
            }
        }

        /// <summary>
        /// Shows the optional break aim effect while the enemy is inside the break trigger;
        /// OnOutBreakTrigger hides it again.
        /// </summary>
        public override void OnInBreakTrigger()
        {
            if (vo.m_BreakAimEffect != null)
            {
                vo.m_BreakAimEffect.SetActive(true);
            }
        }

        public override void OnOutBreakTrigger()
        {
            if (vo.m_BreakAimEffect != null)
            {
                vo.m_BreakAimEffect.SetActive(false);
            }
        }

        /// <summary>
        /// Sets life to zero and marks the enemy Dead only if OnDie returns true.
        /// </summary>
        public void Kill(SkillAttackMO attack)
        {
            m_BattleData.LifeCur = 0;
            if (OnDie(attack))
            {
                m_CasterState = CasterState.Dead;
            }
        }

        virtual protected void OnOutOfWorld()
        {
            PoolSpawner.DeSpawn(this.gameObject);
        }

        /// <summary>
        /// Dead enemies also count as out of the world.
        /// </summary>
        virtual protected bool IsOutOfWorld()
        {
            return !IsAlived() || Utilities.OutofWorld(transform.position);
        }

        /// <summary>
        /// Plays the entrance sound and records the time the entrance fired.
        /// </summary>
        virtual protected void OnEntrance()
        {
            SoundManager.PlayOnce(vo.m_SoundFX.Entrance);
            m_EntranceTime = Time.time;
        }
    }
}
