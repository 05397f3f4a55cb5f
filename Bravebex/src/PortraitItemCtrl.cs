/*
 * Displays one portrait whose sprite name is applied in Start, ticks its check mark every frame
 * when the player's portrait id matches its own, and forwards clicks to its subscribers.
 */
using UnityEngine;
using IxvaZo;

public class PortraitItemCtrl : MonoBehaviour
{

    public delegate void OnPortraitClicked(PortraitItemCtrl item);
    public event OnPortraitClicked OnClickListeners;

    public UISprite m_Portrait;
    public UnityEngine.GameObject m_Checked;
    public string SpriteName {get; set;}
    public int PortraitId {get; set;}

    void Start()
    {
        m_Portrait.spriteName = SpriteName;
    }

    void Update()
    {
        m_Checked.SetActive(Player.Ins.PortraitId == PortraitId);
    }

    public void OnClicked()
    {
        if (null != OnClickListeners) {
            OnClickListeners(this);
        }
    }
}
