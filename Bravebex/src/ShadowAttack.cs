/*
 * A sweep attack whose first combo hides the game UI, disables the caster's PropPicker and hides
 * any mount. Its last combo restores them if the caster is alive, sets global speed back to 1 and
 * moves the caster to m_EndPosition. For the first m_ComboDuration seconds of each combo, the
 * caster is pinned at m_StartPosition and the scene's global speed is overridden.
 */
using UnityEngine;

public class ShadowAttack : SweepAttack {

    public Vector3 m_StartPosition = new Vector3( 6.5f, 3.0f, -11.0f );
    public Vector3 m_EndPosition = new Vector3(3.3f, 2.8f, -10.0f);
    public float m_GlobalSpeed = 1.5f;
    public float m_ComboDuration = 0.3f;

    protected override void OnStart()
    {
        if(m_CurrentCombo == 0)
        {
            UIInterface.Instance.EnableGameUI(false);
            m_Caster.GetComponent<PropPicker>().enabled = false;
            if (CharacterController2D.Instance.m_Mounts != null)
                CharacterController2D.Instance.m_Mounts.SetActive(false);
        }

        base.OnStart();
    }

    protected override void OnUpdate()
    {
        if(Time.time - m_StartTime < m_ComboDuration)
        {
            m_Caster.transform.position = m_StartPosition;
            SceneManager.Instance.m_GlobalSpeed = m_GlobalSpeed;
        }
        else if(IsLastCombo())
        {
            // Once the last combo's window has passed, the attack despawns itself and skips the
            // base sweep for this update.
            poolable.DeSpawn();
            return;
        }

        base.OnUpdate();
    }

    protected override void OnEnd()
    {
        if(m_Caster.IsAlived() && IsLastCombo())
        {
            SceneManager.Instance.m_GlobalSpeed = 1.0f;
            UIInterface.Instance.EnableGameUI(true);
            m_Caster.transform.position = m_EndPosition;
            m_Caster.GetComponent<PropPicker>().enabled = true;
            if (CharacterController2D.Instance.m_Mounts != null)
                CharacterController2D.Instance.m_Mounts.SetActive(true);
        }

        base.OnEnd();
    }
}
