/*
 * Instantiates each prefab in m_Sequence in list order, keeping its name, and offers each copy to
 * MessageboxManage until one is accepted. It then destroys its own object.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainEntry : MonoBehaviour
{
    public List<GameObject> m_Sequence;

    void Awake()
    {
        var canCreateMsgBox = false;

        for (int i = 0; i < m_Sequence.Count; ++i)
        {
            var o = Object.Instantiate(m_Sequence[i]);
            o.name = m_Sequence[i].name;

            if (!canCreateMsgBox)
            {
                canCreateMsgBox = MessageboxManage.Instance.SetMessagebox(o);
            }            
        }

        Destroy(this.gameObject);
    }
}
