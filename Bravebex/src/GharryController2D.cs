/*
 * A SkillCaster that holds a horizontal position driven by the global game speed. It shakes the
 * camera and vibrates on hits and death, and shows the times-up UI one second after dying. On
 * start it places itself and the player's spawn point, then passes itself to
 * SceneManager.InitializeLevelMaCheData and UIInterface.ShowMobBlood. While the scene runs and the
 * player lives, it spawns the m_MacheHuSong prefab under the UI once, when the global distance
 * first reaches m_ShowTextHuSongMacheDistance.
 */
using UnityEngine;
using IxvaZo;

public class GharryController2D : SkillCaster
{
    public Vector3 m_DeadCameraShake;

    public float m_InitialPosition;
    public float m_TargetPosition = 2;
    public float m_FollowingSpeed = 1;
    public float m_PlayerSpawnPosition = 4;
    public float m_ShowTextHuSongMacheDistance = 10;
    public Poolable m_MacheHuSong;

    Animator m_Animator;

    protected override void OnAwake()
    {
        base.OnAwake();
        m_Animator = this.GetComponentInChildren<Animator>();
    }

    protected override void OnStart()
    {
        base.OnStart();

        fastbody.position = new Vector2(m_InitialPosition, fastbody.position.y);
        CharacterController2D.Instance.m_SpawnPos.x = m_PlayerSpawnPosition;
        CharacterController2D.Instance.ResetTargetPos();

        SceneManager.Instance.InitializeLevelMaCheData(this);
        UIInterface.Instance.ShowMobBlood(this);
    }

    float m_LastFrameGlobalDistance;

    protected override void OnUpdate()
    {
        m_Animator.speed = SceneManager.Instance.m_GlobalSpeed;
        
        base.OnUpdate();

        // 显示“马车虎送断魂枪”
        if (!SceneManager.Instance.Pause
            && CharacterController2D.Instance.IsAlived()
            && m_MacheHuSong
            )
        {
            // Crossing test: with threshold 10, a last distance of 9.8 and a current one of 10.1,
            // it fires. The field starts at 0, so a distance already past the threshold fires on
            // the first check.
            if (m_LastFrameGlobalDistance <= m_ShowTextHuSongMacheDistance
                && m_ShowTextHuSongMacheDistance <= SceneManager.Instance.m_GlobalDistance
                )
            {
                // 添加到ScreenTalk UI节点下
                var parent = (UIInterface.Instance as ControlUIManager).transform;
                var go = PoolSpawner.Spawn(m_MacheHuSong.gameObject);
                go.transform.parent = parent;
                go.transform.localPosition = m_MacheHuSong.transform.localPosition;
                go.transform.localRotation = m_MacheHuSong.transform.localRotation;
                go.transform.localScale = m_MacheHuSong.transform.localScale;
                // Clearing the prefab makes the popup appear only once and ends further distance
                // tracking.
                m_MacheHuSong = null;
            }

            m_LastFrameGlobalDistance = SceneManager.Instance.m_GlobalDistance;
        }
    }

    public override Vector3 GetDamageEffectCenter()
    {
        var random = new Vector3();
        random.x = Random.Range(0f, 0.5f);
        random.y = Random.Range(1f, 1.5f);

        return this.transform.position + random;
    }

    public override DamageResult OnGetAttack(BaseAttack attack)
    {
        var result = base.OnGetAttack(attack);
        if (result)
        {
            if (SystemSetting.Ins.Vibration)
                Invoke("Vibrate", 0.2f);
            m_Animator.SetTrigger("hit");
        }
        return result;
    }

    protected override bool OnDie(BaseAttack attack)
    {
        if (base.OnDie(attack))
        {
            m_CasterState = CasterState.Dead;

            RootCamera.Instance().Shake(m_DeadCameraShake.x, m_DeadCameraShake.y, m_DeadCameraShake.z);
            UIInterface.Instance.EnableGameUI(false);
            m_Animator.SetTrigger("die");

            Invoke("ShowHuSongFail", 1f);
            return true;
        }

        return false;
    }

    protected override void OnMove()
    {
        // Lerp clamps the speed to [0, 1]: initial 0, target 2 and speed 0.5 give 1.
        var targetPositionX = Mathf.Lerp(m_InitialPosition, m_TargetPosition, SceneManager.Instance.m_GlobalSpeed);

        var distanceX = targetPositionX - fastbody.position.x;
        // Moves a fixed share of the remaining gap each frame: gap 1, deltaTime 0.02 and speed 1
        // move 0.02.
        var displacementX = distanceX * Time.deltaTime * m_FollowingSpeed;
        fastbody.position += new Vector2(displacementX, 0);
    }

    void ShowHuSongFail()
    {
        UIInterface.Instance.ShowTimesUp(true);
    }

    void Vibrate()
    {
        Handheld.Vibrate();
    }
}
