/*
 * Pet SkillCaster published as the static Instance. It trails a tagged object at m_TargetOffset,
 * or the player when no such object was found. On its first update it adds its initial buffs to
 * the player's buff pool, ORs its element flags into the player's, and snaps to its target
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetController2D : SkillCaster
{
    public static PetController2D Instance;

    GameObject m_Target;

    public Vector3 m_TargetOffset = new Vector3(-1, 0.5f, 0); 
    public float m_FollowingSpeed = 1;

    public string m_FollowTargetTag = "wuqi";

    public List<BaseBuff> m_InitialBuff;

    protected override void OnAwake()
    {
        base.OnAwake();
        m_Target = Utilities.FindWithTag("wuqi");

        Instance = this;
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnFirstUpdate()
    {
        var pool = CharacterController2D.Instance.GetBuffPool();

        for (int i = 0; i < m_InitialBuff.Count; i++)
        {
            pool.NewBuff(m_InitialBuff[i], m_InitialBuff[i].name);
        }

        // Player fire (2) merged with pet water (8) gives 10.
        var elements = (int)CharacterController2D.Instance.m_BattleData.Elements;
        elements |= (int)m_BattleData.Elements;
        CharacterController2D.Instance.m_BattleData.Elements = (ElementAttribute)elements;

        this.transform.position = GetTargetPosition();

        UIInterface.Instance.DirtyPlayerBloodBar();

        base.OnFirstUpdate();
    }
    
    protected override void OnMove()
    {
        var distance = GetTargetPosition() - this.transform.position;

        // Closes a share of the gap each frame: gap 2, deltaTime 0.02 and speed 1 move 0.04.
        this.transform.position += distance * Time.deltaTime * m_FollowingSpeed;
    }

    Vector3 GetTargetPosition()
    {
        if (m_Target == null)
        {
            return CharacterController2D.Instance.transform.position + m_TargetOffset;
        }

        return m_Target.transform.position + m_TargetOffset;
    }
}
