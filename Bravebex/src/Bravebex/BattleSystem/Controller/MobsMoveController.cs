/*
 * Tracks a mob's movement in a list whose first entry is the active move. DoMove and DoIdle
 * replace the list and set speed, but refuse while a repel or push-back is in front. DoRepelEscape
 * and DoPushBack insert their state in front, discarding the old front unless it is IDLE. OnMove
 * advances an active repel or push-back until the body's velocity settles, then pops it and falls
 * back to idle.
 */
namespace Bravebex.BattleSystem.Controller
{
	using Model;
	using Model.AI;
	using UnityEngine;

	public class MobsMoveController
	{
		/// <summary>
		/// Mobss the move.
		/// </summary>
		public enum MobsMove
		{
			/// <summary>
			/// GetMovingStatus returns this when no move is queued.
			/// </summary>
			MM_RESET = -1,
			MM_REPEL = 1,
			MM_IDLE  = 2,
			MM_MOVE  = 3,
			MM_PUSHBACK = 4,
			MM_STUN = 5,

		}

		/// <summary>
		/// The m stop line x.
		/// </summary>
		private const float m_fStopLineX = 8.5f;

		/// <summary>
		/// MobsMoveController also holds the movement informations.
		/// </summary>
		/// <param name="trans">Trans.</param>
		/// <param name="fastbody">Fastbody.</param>
		public MobsMoveController(StateAIMO trans, FastBody fastbody)
		{
			root = trans;
			this.fastbody = fastbody;
			animator = trans.GetComponentInChildren<Animator>();
		}

		public MobsMove GetMovingStatus()
		{
			if (actions.Count > 0)
			{
				return actions[0];
			}

			return MobsMove.MM_RESET;
		}

		/// <summary>
		/// Mobses the move.
		/// </summary>
		/// <returns><c>true</c>, if move was mobsesed, <c>false</c> otherwise.</returns>
		public bool OnMove()
		{
			// default idle
			if (actions.Count == 0)
			{
				return false;
			}

			if (actions[0] == MobsMove.MM_REPEL)
			{
				TickRepelStatus();
				return true;
			}

			if (actions[0] == MobsMove.MM_PUSHBACK)
			{
				TickPushBackStatus();
				return true;
			}

			// Idle sets speed to the negated layer speed; MOVE keeps the speed DoMove set, and
			// both cases return false.
			if (actions[0] == MobsMove.MM_RESET || actions[0] == MobsMove.MM_IDLE)
			{
				var left = -root.GetLayerSpeed();
				root.SetMoveSpeed(left);
			}

			return false;
		}

		/// <summary>
		/// Ticks the repel status. 
		/// </summary>
		private void TickRepelStatus()
		{
			// Repel handling only runs while the body is non-kinematic and bRepelEscape is set,
			// both of which DoRepelEscape arranges.
			if (fastbody.Kinematic == false)
			{
				if (bRepelEscape)
				{
					// Settled means both velocity components are below 0.1; popping REPEL first
					// lets DoIdle's guard pass and reset the list to IDLE.
					if ((Mathf.Abs(fastbody.velocity.x) < 0.1f) && (Mathf.Abs(fastbody.velocity.y) < 0.1f))
					{
						bRepelEscape = false;
						actions.RemoveAt(0);
						DoIdle();
					}
					else if ((fastbody.transform.position.x >= m_fStopLineX) && (fastbody.velocity.x > 1f))
					{
						// Past x = 8.5 and still moving right faster than 1, horizontal velocity
						// is zeroed so knockback stops at the line; for example x 9 with vx 3
						// becomes vx 0.
						fastbody.velocity.x = 0f;
					}
				}				
			}
		}

		private void TickPushBackStatus()
		{
			if (fastbody.Kinematic == false)
			{				
				if ((Mathf.Abs(fastbody.velocity.x) < 0.1f) && (Mathf.Abs(fastbody.velocity.y) < 0.1f))
				{															
					actions.RemoveAt(0);
					DoIdle();
				}
				else if ((fastbody.transform.position.x >= m_fStopLineX) && (fastbody.velocity.x > 1f))
				{
					fastbody.velocity.x = 0f;
				}
			}
		}

		/// <summary>
		/// Only an IDLE front survives underneath, so starting from idle the list becomes [REPEL,
		/// IDLE], and starting from a move it becomes just [REPEL].
		/// </summary>
		public void DoRepelEscape()
		{
			if (actions.Count > 0)
			{
				MobsMove objs = actions[0];
				if (objs != MobsMove.MM_IDLE)
				{
					actions.RemoveAt(0);
				}
			}

			bRepelEscape = true;
			fastbody.Kinematic = false;
			actions.Insert(0, MobsMove.MM_REPEL);
		}

		/// <summary>
		/// Dos the push back.
		/// </summary>
		/// <param name="vSpeed">V speed.</param>
		public void DoPushBack(Vector2 vSpeed)
		{
			fastbody.velocity = vSpeed;

			if (actions.Count > 0)
			{
				MobsMove objs = actions[0];;
				if (objs != MobsMove.MM_IDLE)
				{
					actions.RemoveAt(0);
				}
			}

			actions.Insert(0, MobsMove.MM_PUSHBACK);
		}

		/// <summary>
		/// Unlike the tick path, this does not call DoIdle, so an IDLE left beneath becomes the
		/// front without any speed reset.
		/// </summary>
		public void StopPushBack()
		{
			if (actions.Count > 0)
			{
				MobsMove objs = actions[0];;
				if (objs == MobsMove.MM_PUSHBACK)
				{
					actions.RemoveAt(0);
					fastbody.velocity = Vector2.zero;
				}
			}
		}


		/// <summary>
		/// Dos the move.
		/// </summary>
		public void DoMove(float speed)
		{
			if (actions.Count > 0)
			{
				MobsMove objs = actions[0];;
				if (objs == MobsMove.MM_PUSHBACK || objs == MobsMove.MM_REPEL)
				{
					return;
				}
			}

			actions.Clear();
			actions.Insert(0, MobsMove.MM_MOVE);
			root.SetMoveSpeed(speed);
		}

		/// <summary>
		/// Dos the idle.
		/// </summary>
		public void DoIdle()
		{
			if (actions.Count > 0)
			{
				MobsMove objs = actions[0];;
				if (objs == MobsMove.MM_PUSHBACK || objs == MobsMove.MM_REPEL)
				{
					return;
				}
			}

			actions.Clear();
			actions.Insert(0, MobsMove.MM_IDLE);

			float left = -root.GetLayerSpeed();
			root.SetMoveSpeed(left);
		}

		/// <summary>
		/// The root.
		/// </summary>
		StateAIMO root = null;
		/// <summary>
		/// The fastbody.
		/// </summary>
		FastBody fastbody = null;
		/// <summary>
		/// The actions.
		/// </summary>
		System.Collections.Generic.List<MobsMove> actions = new System.Collections.Generic.List<MobsMove>();
		/// <summary>
		/// Set by DoRepelEscape and cleared when the repel settles; while it is false,
		/// TickRepelStatus does nothing.
		/// </summary>
		bool bRepelEscape = false;
		public Animator animator;
	}
}
