/*
 * Base behaviour for battle objects that stand on the ground. Unity's Awake, Start and Update are
 * turned into virtual hooks that subclasses override. Each frame OnFirstUpdate runs once, and
 * then, only while the scene is not paused, OnUpdate, OnMove and OnLateUpdate run in that order.
 * The base OnUpdate refreshes m_Grounded against the scene's road height and switches the dust
 * effect on or off. SnapToGround can raycast downward to place the object on ground colliders.
 */
using UnityEngine;
using System;

namespace Bravebex.BattleSystem.Model
{
    public class GroundLiveObject : AnimEventBehaviour
    {
        //Attack Target layer
        public LayerMask m_TargetLayer;
        public BattleData m_BattleData;

        // Mob Info Parameters
        public Vector3 m_MobInfoOffset = new Vector3 (0, 1, 0);
        public bool m_MobInfoIsEnemy = true;
        public BloodBarParams m_BloodBarParams;
        /// <summary>
        /// The cast to float keeps 200 / 255 from being integer division, which would give 0. The
        /// result is about 0.784 in Unity's 0 to 1 colour range.
        /// </summary>
        public Color m_MobInfoBloodColor = new Color (200 / (float)255, 0, 0);

        public Vector3 m_SpeechOffset = new Vector3 (0, 1.3f, 0);

        // Ground Check 
        public Transform m_GroundCheck; 
        public LayerMask m_GroundCheckLayer;
        [HideInInspector]
        public bool m_Grounded;
        public float m_GroundCheckRadius = .2f;

        public DustEffect m_DustEffect;
        public GameObject m_DieEffect;

        protected BuffPool m_BuffPool;

        private bool m_FirstUpdated;

        // Runtime component reference cache.
        [HideInInspector]
        public FastBody fastbody;

        public virtual BuffPool GetBuffPool ()
        {
            return m_BuffPool;
        }
        
        void Awake ()
        {
            OnAwake ();
        }

        void Start ()
        {
            m_FirstUpdated = false;
            OnStart ();
        }
        
        void Update ()
        {
            // This runs before the pause check, so the first-update hook fires even on a paused
            // frame.
            if (!m_FirstUpdated) {
                OnFirstUpdate ();
                m_FirstUpdated = true;
            }
            
            if (!SceneManager.Instance.Pause) {
                OnUpdate ();
                
                OnMove ();
                
                OnLateUpdate ();
            }
        }

        protected virtual void OnAwake ()
        {
            fastbody = GetComponent<FastBody> ();
        }
        
        protected virtual void OnStart ()
        {
            m_BattleData.Reset ();
            EmitDust (false);
        }

        protected virtual void OnFirstUpdate ()
        {
            
        }
        
        protected virtual void OnUpdate ()
        {
            if (m_GroundCheck != null) {
                m_Grounded = OnGroundCheck ();
            }

            EmitDust (CanEmitDust () && IsAlived ());
        }

        #region Editor Functions
        void OnDrawGizmos ()
        {
            OnEditorDraw ();
        }
        #endregion
        
        public virtual bool IsAlived ()
        {
            // The object counts as dead either when life reaches zero or when its GameObject is
            // inactive.
            return m_BattleData.LifeCur > 0 && gameObject.activeSelf;
        }
        
        public virtual bool IsGrounded ()
        {
            return m_Grounded;
        }

        public virtual Vector3 GetDamageEffectCenter ()
        {
            Vector3 offset = Vector3.zero;
            // Random.Range with float bounds gives values from 0 to 0.5. For a position of (2, 1,
            // 0) the centre lands within x 2 to 2.5 and y 1 to 1.5, which spreads out repeated hit
            // effects.
            offset.x = UnityEngine.Random.Range (0, 0.5f);
            offset.y = UnityEngine.Random.Range (0, 0.5f);

            return transform.position + offset;
        }

        public float GetLayerSpeed ()
        {
            return SceneManager.Instance.m_SceneLevel.GroundLayerSpeed ();
        }
        
        public float GetLayerGlobalSpeed ()
        {
            return SceneManager.Instance.m_SceneLevel.GroundLayerGlobalSpeed ();
        }

        protected virtual bool OnGroundCheck ()
        {
            // The object is grounded when the check point is less than the radius above the road.
            // With road height 0 and radius 0.2, a point at y 0.15 is grounded and one at y 0.3 is
            // not. A point below the road gives a negative difference and also counts as grounded.
            return m_GroundCheck.position.y - SceneManager.Instance.m_SceneLevel.RoadHeight < m_GroundCheckRadius;
        }
        
        protected virtual void OnMove ()
        {
        }
        
        protected virtual void OnLateUpdate ()
        {
            
        }

        protected virtual void OnEditorDraw ()
        {

        }

        protected virtual bool CanEmitDust ()
        {
            return false;
        }

        protected void EmitDust (bool emit)
        {
            if (m_DustEffect != null) {
                if (emit) {
                    m_DustEffect.Play ();
                } 
                else {
                    m_DustEffect.Stop ();
                }
            }
        }

        protected void SnapToGround ()
        {
            // Casts a ray 100 units straight down against m_GroundCheckLayer.
            var hit = FastPhysics.Instance.Raycast (transform.position, -Vector2.up, 100, m_GroundCheckLayer);
            float height = -100;
            if (hit) {
                if (m_GroundCheck != null) {
                    // On a hit, height is the vertical gap from the ground-check point to the hit
                    // point, or from the bottom of the FastBody bounds when there is no check
                    // point. Adding it to the position puts that point on the ground. For example,
                    // a hit at y 0 with the check point at y 0.4 moves the object down 0.4.
                    height = hit.point.y - m_GroundCheck.position.y;
                } 
                else if (fastbody != null) {
                    height = hit.point.y - fastbody.bounds.min.y;
                }
            }
            
            transform.position += new Vector3 (0, height);
        }

        public override void OnSpeech (AnimationEvent e)
        {
            UIInterface.Instance.ShowSpeechText (this, e.stringParameter, e.floatParameter);
            // The clip is optional. The speech text shows whether or not the event carries an
            // AudioClip.
            var clip = e.objectReferenceParameter as AudioClip;
            if (clip != null) {
                SoundManager.PlayOnce (new AudioItem (){ clip = clip});
            }
        }
    }
}
