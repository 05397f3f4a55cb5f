/*
 * Moves a ground character each frame with its own fixed-step physics and a small jump state
 * machine. OnUpdate first applies gravity and velocity and lifts the body out of ground found by a
 * downward ray. Next the jump state may replace vertical velocity with values sampled from
 * animation curves. Last, it feeds Grounded and Speed to the animator. DoJump starts a first jump
 * from the ground, or a second jump once the body is airborne and high enough. Gravity is switched
 * off while a curve drives the rise.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Controller
{
    public class CharacterMoveController
    {
        GroundLiveObject root;
        FastBody fastbody;
        Transform transform;
        HostCharacterVO vo;
        SkillStateController skillStateController;

        /// <summary>
        /// Goes from on-ground to first jump, then to first-jump-off-ground once the root leaves
        /// the ground, then optionally to second jump. Landing from either airborne state returns
        /// to on-ground.
        /// </summary>
        JumpState m_JumpState = JumpState.eOnGround;
        float m_JumpTime;
        bool m_NoGravity = false;
        float animMoveSpeed = 1.0f;

        /// <summary>
        /// Velocity in units per second, kept across frames. The ground snap clears only y.
        /// </summary>
        Vector2 m_Velocity;

        public CharacterMoveController(GroundLiveObject trans, FastBody fastbody, HostCharacterVO character, SkillStateController skillStates)
        {
            root = trans;
            transform = trans.transform;
            vo = character;
            this.fastbody = fastbody;
            this.skillStateController = skillStates;
            animMoveSpeed = 1.0f;
        }

        public void OnUpdate()
        {
            UpdatePhysics();
            UpdateJumpState();
            vo.animator.SetBool("Grounded", root.m_Grounded);
            vo.animator.SetFloat("Speed", animMoveSpeed, 0.1f, Time.deltaTime);
        }

        void UpdatePhysics()
        {
            float deltaTime = Time.deltaTime;
            // Splits the frame into steps of at most 0.02 s, so a 0.05 s frame runs 0.02, 0.02 and
            // 0.01. The do-while runs once even when delta is zero.
            do
            {
                float step = deltaTime;
                if (step > 0.02f)
                {
                    step = 0.02f;
                }

                deltaTime -= step;

                if (!m_NoGravity)
                {
                    m_Velocity += FastPhysics.Instance.gravity * step;
                }

                fastbody.position += m_Velocity * step;

				Bounds bounds = fastbody.bounds;
				float h = bounds.size.y;
				// Casts from the top of the body down its full height, so a hit means the body's
				// bottom is at or below a surface.
				Vector2 raycastBegin = bounds.center + Vector3.up * bounds.extents.y;
				FastPhysics.RaycastHit raycastHit = FastPhysics.Instance.Raycast(raycastBegin, -Vector2.up, h, (int)root.m_GroundCheckLayer);
				if (raycastHit)
				{
					// Lifts the body by the overlap. With h 2 and a hit at 1.7, it rises 0.3, so
					// its bottom rests on the surface.
					float offsetHeight = h - raycastHit.distance;
					fastbody.position += new Vector2(0, offsetHeight);
					m_Velocity.y = 0;
				}
            } while(deltaTime > 0.0f);
        }

        void UpdateJumpState()
        {
            switch (m_JumpState)
            {
                case JumpState.eFirstJump:
                    // Leaving the ground marks the real take-off and spawns the jump effect.
                    if (!root.m_Grounded)
                    {
                        m_JumpState = JumpState.eFirstJumpOffGround;
                        PoolSpawner.Spawn(vo.m_JumpEffect.gameObject, transform.position, transform.rotation);
                    }

                    UpdateJumpVelocity(vo.m_JumpCurve, vo.m_JumpCurveScale);
                    break;
                case JumpState.eFirstJumpOffGround:
                    if (root.m_Grounded)
                    {
                        m_JumpState = JumpState.eOnGround;
                        m_NoGravity = false;
                        PoolSpawner.Spawn(vo.m_JumpOnGroundEffect.gameObject, transform.position, transform.rotation);
                    }
                    else
                    {
                        UpdateJumpVelocity(vo.m_JumpCurve, vo.m_JumpCurveScale);
                    }
                    break;
                case JumpState.eSecondJump:
                    // Landing restores gravity and spawns the landing effect.
                    if (root.m_Grounded)
                    {
                        m_JumpState = JumpState.eOnGround;
                        m_NoGravity = false;
                        PoolSpawner.Spawn(vo.m_JumpOnGroundEffect.gameObject, transform.position, transform.rotation);
                    }
                    else
                    {
                        UpdateJumpVelocity(vo.m_SecondJumpCurve, vo.m_SecondJumpCurveScale);
                    }
                    break;
                default:
                    break;
            }
        }

        void UpdateJumpVelocity(AnimationCurve curve, float scale)
        {
            // Curves are sampled only for the first 0.5 s after a jump. After that gravity comes
            // back unless a break combo is in progress, which keeps the character floating.
            float timeSpace = Time.time - m_JumpTime;
            if (timeSpace > 0.5f)
            {
                if (skillStateController.InBreakCombo())
                {
                    m_NoGravity = true;
                }
                else
                {
                    m_NoGravity = false;
                }
            }
            else
            {
                float currentVelocity = curve.Evaluate(Time.time - m_JumpTime) * scale;
               // During a break combo a negative curve value is skipped, so the character does not
               // start falling.
               if (currentVelocity >= 0 || !skillStateController.InBreakCombo())
                    m_Velocity = new Vector2(m_Velocity.x, currentVelocity);
            }
        }

        public void SetAnimMoveSpeed(float speed)
        {
            animMoveSpeed = speed;
        }

        public JumpState DoJump(bool triggerAnimation = true)
        {            
            // A second jump is refused while the jet skill is the current action.
            bool jetSkillCasting = (skillStateController.GetCurrentActionSkill() == SkillIDs.JetID);
            switch (m_JumpState)
            {
                case JumpState.eOnGround:
                    if (triggerAnimation)
                        vo.animator.SetTrigger("Jump");
                    // Gravity is off during the curve-driven rise, and the thorn attack is
                    // disabled for 0.8.
                    m_NoGravity = true;
                    m_JumpTime = Time.time;
                    m_JumpState = JumpState.eFirstJump;
                    SoundManager.PlayOnce(vo.m_SoundFX.FirstJump);

                    vo.m_ThornAttack.Disable(0.8f);
                    break;
                case JumpState.eFirstJumpOffGround:
                    if (!jetSkillCasting)
                    {
                        // A second jump needs the body more than 0.8 above the road height;
                        // otherwise nothing changes.
                        if (fastbody.position.y - SceneManager.Instance.m_SceneLevel.RoadHeight > 0.8f)
                        {
                            if (triggerAnimation)
                                vo.animator.SetTrigger("DoubleJump");
                            m_NoGravity = true;
                            m_JumpTime = Time.time;
                            m_JumpState = JumpState.eSecondJump;
                            vo.m_ThornAttack.Disable(0.8f);
                            SoundManager.PlayOnce(vo.m_SoundFX.SecondJump);
                            PoolSpawner.Spawn(vo.m_SecondJumpEffect.gameObject, transform.position, transform.rotation);
                        }

                    }
                    break;
            }
            // Returns the state after the call, so callers can tell whether a jump started; other
            // states are left as they were.
            return m_JumpState;
        }
    }
}
