/*
 * Simulates and draws coins without a GameObject per coin. SimpleCoinInstance holds one coin's
 * position, velocity and attraction state; each LateUpdate it applies drop physics if the coin was
 * dropped, then scrolling or magnet pull, and submits a batched draw. SimpleCoinManager pools
 * instances per coin prefab, matched by name, steps the active ones in its LateUpdate and tests
 * them against pickers in PropPickerTest. Release only queues an instance and the next Update
 * returns it to its pool, so the active list never changes while LateUpdate or PropPickerTest loop
 * over it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleCoinInstance
{
    public SimpleCoin coin;
    Transform parent;
    PropPicker attractor;

    /// <summary>
    /// Offset from the parent at acquisition, used to follow the parent while the game is paused.
    /// </summary>
    Vector3 relativePos;
    /// <summary>
    /// Position before this frame's step, exposed through LastPosition.
    /// </summary>
    Vector3 lastPosition;
    Vector3 position;
    Quaternion rotation;
    Vector3 scale;

    float attractTime;

    float dropTime;

    bool devoured;
    bool dropped;

    Vector2 velocity;
    float angularVelocity;

    #region 渲染相关
    /// <summary>
    /// Mesh, material, layer and the per-frame transform handed to BatchManager.
    /// </summary>
    BatchRenderData m_RenderData;
    #endregion

    public void LateUpdate()
    {
        // Saved before physics and movement so that LastPosition reflects the start of the frame.
        lastPosition = position;

        if (dropped)
        {
            EvalPhyiscs();
        }

        EvalNonPhyiscs();

        // Only coins with x between -1 and 11 are submitted for drawing; the rest are still
        // simulated.
        if (-1.0f < position.x && position.x < 11.0f)
        {
            m_RenderData.transform.SetTRS(position, rotation, scale);
            BatchManager.Instance.AddRenderData(m_RenderData); 
        }
    }

    void EvalPhyiscs()
    {
        // While the coin is attracted, the magnet sets its velocity and EvalNonPhyiscs moves it,
        // so gravity and bounce are skipped.
        if (IsAttracted())
            return;

        //重力
        position += new Vector3(velocity.x, velocity.y, 0f) * Time.deltaTime;

        //转动
        rotation = Utilities.Normalize(rotation * Quaternion.AngleAxis(angularVelocity * Time.deltaTime, -Vector3.forward));

        //硬币半径, 处于碰撞形状之上的话受阻碍
        SimpleCoin.Params p = coin.m_Params;

        //相对地面高度, 默认地面高度
        float h = SceneManager.Instance.m_SceneLevel.RoadHeight;

        //竖直方向做射线来获取当前的偏置地面的高度, 这里射线起点直接取相对电脑屏幕上点的位置高度
        FastPhysics.RaycastHit hit = FastPhysics.Instance.Raycast(new Vector2(position.x, 10.0f), -Vector2.up, 10.0f, SimpleCoinManager.Instance.m_CollisionLayer);
        // The ray starts at y 10 and reaches 10 down, so a hit at distance 7 means the ground is
        // at 3. Without a hit, the road height is used.
        if (hit)
        {
            h = 10.0f - hit.distance;
        }

        //刚体运动
        if (position.y - p.raidus <= h)
        {
            // Snapping the coin to one radius above the ground keeps it from sinking in.
            position.y = h + p.raidus;

            //击中地面后一定比例的速度损失
            velocity.x = Mathf.Max(0f, Mathf.Abs(velocity.x) - p.friction);   //摩擦损耗
            // Both components become non-negative, so downward speed turns into an upward bounce.
            // With vy -5, threshold 0.2, damping 0.7 and dt 0.02, the result is 4.8 × 0.986 ≈
            // 4.73; speeds under the threshold stop.
            velocity.y = Mathf.Max(0f, Mathf.Abs(velocity.y) - p.bounceThreshold) * (1f - p.bounceDamping * Time.deltaTime);   //反弹损失 (高于此值的才会弹起来)
            angularVelocity = velocity.magnitude * p.bounceRotationTransfer;  //根据得到的反射矢量来转动角度
        }
        else
        {
            velocity.y -= p.dropGravity * Time.deltaTime;
        }

        //匀速损失
        velocity *= (1f - p.linearDamping * Time.deltaTime);	//飞出去的时候运动速度匀速减小

        // Spin decays per frame the same way as velocity: a damping of 1 at dt 0.02 keeps 98% each
        // frame.
        angularVelocity *= (1f - p.angularDamping * Time.deltaTime); //转动扭力损失
    }

    void EvalNonPhyiscs()
    {
        if (!SceneManager.Instance.Pause)
        {
            if (parent != null)
            {
                // The parent is dropped on the first unpaused frame. After that the coin moves on
                // its own and BatchCoins no longer releases it.
                parent = null;
            }

            if (IsAttracted())
            {
                MagnetData md = attractor.GetMagnetData();

                Vector2 dir = attractor.GetCenter() - position;
                float time = Time.time - attractTime;
                // Same pull and devour rule as BaseProp: speed comes from the magnet curve at the
                // seconds since attraction, and the coin is devoured after one second once a
                // frame's step exceeds 1.5 devour radii.
                float s = md.InitialSpeed + md.SpeedCurve.Evaluate(time) * md.SpeedScale;

                velocity = dir.normalized * s;

                //检查是否可被吸入拾取
                if (time > 1.0f && s * Time.deltaTime > attractor.m_DevourRadius * 1.5f)
                {
                    OnDevoured(attractor);
                }

                //位置
                position += new Vector3(velocity.x, velocity.y, 0f) * Time.deltaTime;
            }
            else
            {
                //置地面相对移动
                Vector3 groundDelta = new Vector3(Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), 0f), 0f);
                // Coins that are not attracted scroll with the ground layer.
                position -= groundDelta;
            }

            //检查是否出屏幕范围
            if (Utilities.OutofWorld(position))
            {
                // Release is deferred, so the coin still runs for the rest of this frame.
                SimpleCoinManager.Instance.Release(this);
            }
        }
        else if (parent != null)
        {
            // While paused, a coin that still has a parent follows it at the offset recorded on
            // acquisition.
            position = parent.transform.position + relativePos;
        }
    }

    public void InitializeTransform(Vector3 pos, Quaternion rot, Vector3 _scale, Transform p)
    {
        // Resets the per-use state so that a recycled instance starts unattracted, not dropped and
        // not devoured.
        attractor = null;

        devoured = false;
        dropped = false;

        position = pos;
        lastPosition = pos;

        rotation = rot;
        scale = _scale;

        velocity = Vector2.zero;
        angularVelocity = 0.0f;

        parent = p;
        if (parent != null)
        {
            relativePos = position - parent.position;
        }
    }

    public void InitializeRenderData()
    {
        MeshFilter mf = Utilities.GetComponentInChildren<MeshFilter>(coin.gameObject);
        MeshRenderer mr = Utilities.GetComponentInChildren<MeshRenderer>(coin.gameObject);

        m_RenderData = new BatchRenderData();
        m_RenderData.mesh = mf.sharedMesh;
        m_RenderData.material = mr.sharedMaterial;
        m_RenderData.layer = coin.gameObject.layer;
    }

    public void OnAttract(PropPicker _attractor)
    {
        // A dropped coin ignores magnets for dropAttractDelayTime seconds after OnDrop. After
        // that, the first attractor to reach it is kept.
        if (dropped && Time.time - dropTime < coin.m_Params.dropAttractDelayTime)
        {
            return;
        }

        if (attractor == null)
        {
            attractor = _attractor;
            attractTime = Time.time;
        }
    }

    public void OnDevoured(PropPicker attractor)
    {
        if (!devoured)
        {
            if (coin.m_UsageEffect != null)
            {
                if (coin.m_UsageEffectMinInterval == 0)
                {
                    SpawnUsageEffect();
                }
                else
                {
                    // Uses the same usage-effect throttle table as BaseProp, keyed by effect name.
                    Dictionary<string, float> table = CharacterController2D.Instance.m_UsageEffectTimeTable;
                    if (!table.ContainsKey(coin.m_UsageEffect.name))
                    {
                        table.Add(coin.m_UsageEffect.name, 0);
                    }

                    if (Time.time - table[coin.m_UsageEffect.name] > coin.m_UsageEffectMinInterval)
                    {
                        SpawnUsageEffect();
                        table[coin.m_UsageEffect.name] = Time.time;
                    }
                }
            }

            float buffExtraRatio = 0.0f;
            if (CharacterController2D.Instance.IsAlived())
            {
                BuffPool bpool = CharacterController2D.Instance.GetBuffPool();
                buffExtraRatio = bpool.Buff.Adding.ExtraPropScoreAwardRatio;
                // The score gets the same buff bonus as CoinProp: a score of 10 with ratio 0.5
                // adds 15.
                SceneManager.Instance.m_TotalScore += coin.m_Params.score * (1.0f + buffExtraRatio);
            }

            SimpleCoinManager.Instance.Release(this);

            SoundManager.PlayOnce(coin.m_DevouredSoundFX);

            // The flag blocks repeat rewards while the queued release waits for the next Update.
            devoured = true;
        }
    }

    public void OnDrop(Vector2 forceFactor) 
    {
        // Spin is drawn uniformly between -dropTorque and +dropTorque.
        float torque = UnityEngine.Random.Range(-coin.m_Params.dropTorque, coin.m_Params.dropTorque);

        Vector2 pxy1 = new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f));
        // Each axis is drawn independently between dropSpeedMin and dropSpeedMax. The ground
        // scroll velocity is then added to x, and the result is combined with forceFactor through
        // Utilities.Mul.
        Vector2 tempSpeed = coin.m_Params.dropSpeedMin + Utilities.Mul(pxy1, coin.m_Params.dropSpeedMax - coin.m_Params.dropSpeedMin);
        tempSpeed += new Vector2(Utilities.CalcuateLayerVelocity(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), 0f), 0f);

        velocity = Utilities.Mul(tempSpeed, forceFactor);
        angularVelocity = torque;

        // Setting dropped turns on EvalPhyiscs for this coin and starts the attract delay.
        dropped = true;
        dropTime = Time.time;
    }

    public bool IsAttracted()
    {
        return attractor != null && attractor.enabled;
    }

    public Transform Parent()
    {
        return parent;
    }

    public Vector3 Position
    {
        get { return position; }
    }

    public Vector3 LastPosition
    {
        get { return lastPosition; }
    }

    void SpawnUsageEffect()
    {
        GameObject pick = PoolSpawner.Spawn(coin.m_UsageEffect, position, Quaternion.identity, CharacterController2D.Instance.transform);
        pick.name = coin.m_UsageEffect.name;
    }
}

#region ------------------ 管理类 --------------------
public class SimpleCoinManager : MonoBehaviour
{
    [Serializable]
    public class ReserveItem
    {
        /// <summary>
        /// Reserves are matched to coins by GameObject name in both Acquire and DoRelease, so each
        /// coin prefab needs a distinct name.
        /// </summary>
        public SimpleCoin coin;
        /// <summary>
        /// This many instances are created up front in Awake. Acquire creates more when the pool is
        /// empty, and every released instance is kept in the pool.
        /// </summary>
        public int count = 256;

        /// <summary>
        /// Taken from the prefab's local scale and applied to every instance acquired from this
        /// reserve.
        /// </summary>
        internal Vector3 scale;
        internal List<SimpleCoinInstance> pool;
    }

    public List<ReserveItem> m_ReserveItems;
    public LayerMask m_CollisionLayer;

    List<SimpleCoinInstance> m_ActiveInstances = new List<SimpleCoinInstance>();
    List<SimpleCoinInstance> m_ReleasedInstances = new List<SimpleCoinInstance>();

    public static SimpleCoinManager Instance;

    void Awake()
    {
        for (int i = 0; i < m_ReserveItems.Count; i++)
        {
            ReserveItem item = m_ReserveItems[i];

            item.scale = item.coin.transform.localScale;

            item.pool = new List<SimpleCoinInstance>();
            for (int j = 0; j < item.count; j++)
            {
                item.pool.Add(item.coin.CreateSimpleCoinInstance());
            }
        }

        // Instance is set only after every pool is filled.
        Instance = this;
    }

    void Update()
    {
        int num = m_ReleasedInstances.Count;
        for (int i = 0; i< num; i++)
        {
            // This runs before this frame's LateUpdate, so coins released last frame are no longer
            // stepped or drawn.
            DoRelease(m_ReleasedInstances[i]);
        }
        m_ReleasedInstances.Clear();
    }

    void LateUpdate()
    {
        // Instances released during this loop are only queued, so the list stays stable while it
        // is iterated.
        int num = m_ActiveInstances.Count;
        for (int i = 0; i < num; i++)
        {
            m_ActiveInstances[i].LateUpdate();
        }
    }

    void DoRelease(SimpleCoinInstance instance)
    {
        for (int i = 0; i < m_ReserveItems.Count; i++)
        {
            ReserveItem item = m_ReserveItems[i];

            //保证至少返回到池中, 而且只返回一次
            if (item.coin.name == instance.coin.name && m_ActiveInstances.Remove(instance))
            {
                item.pool.Add(instance);
            }
        }
    }

    public SimpleCoinInstance Acquire(SimpleCoin coin, Transform parent, Vector3 pos, Quaternion rot)
    {
        for (int i = 0; i < m_ReserveItems.Count; i++)
        {
            ReserveItem item = m_ReserveItems[i];
            if (item.coin.name == coin.name)
            {
                SimpleCoinInstance instance = null;
                if (item.pool.Count > 0)
                {
                    // Takes the most recently returned instance.
                    instance = item.pool[item.pool.Count - 1];
                    item.pool.RemoveAt(item.pool.Count - 1);
                }
                else
                {
                    instance = coin.CreateSimpleCoinInstance();
                }
                instance.InitializeTransform(pos, rot, item.scale, parent);
                m_ActiveInstances.Add(instance);

                return instance;
            }
        }

        // Returned when no reserve shares the coin's name.
        return null;
    }

    public void Release(SimpleCoinInstance instance)
    {
        m_ReleasedInstances.Add(instance);
    }

    public void PropPickerTest(PropPicker pp)
    {
        // Both radii grow with the square root of the global speed: a speed of 4 doubles them.
        float scale = Mathf.Sqrt(SceneManager.Instance.m_GlobalSpeed);

        int num = m_ActiveInstances.Count;
        for (int i = 0; i < num; i++)
        {
            SimpleCoinInstance instance = m_ActiveInstances[i];
            float distance = Vector2.Distance(pp.GetCenter(), instance.Position);
            // Both radii include the coin's own radius, and devour takes precedence over attract.
            // A devoured coin stays in the list until the next Update, but its flag keeps it from
            // scoring twice.
            if (distance < (pp.m_DevourRadius + instance.coin.m_Params.raidus) * scale)
            {
                instance.OnDevoured(pp);
            }
            else if (distance < (pp.GetMagnetData().AttractRadius + instance.coin.m_Params.raidus) * scale)
            {
                instance.OnAttract(pp);
            }
        }
    }
}
#endregion
