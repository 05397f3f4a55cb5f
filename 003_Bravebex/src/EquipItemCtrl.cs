using UnityEngine;
using IxvaZo;

/// <summary>
/// One equipment slot of KnightInfoPage: the worn equipment's sprite, frame and level, or the
/// empty slot, with the selection mark. The page sets the fields, then calls Refresh.
/// </summary>
public class EquipItemCtrl : MonoBehaviour
{
    public enum AttachState
    {
        eEmpty,
        eAttached,
    }

    public int m_SlotId;
    public UISprite m_EquipSprite;
    public UISprite m_EquipFrame;
    public UILabel m_LevelLabel;
    public GameObject m_SelectionGo;
    public GameObject m_EmptyGo;

    [HideInInspector]
    public bool IsSelected;
    [HideInInspector]
    public int ProtoId;
    [HideInInspector]
    public int InsId;
    [HideInInspector]
    public AttachState EquipState;

    public void Refresh()
    {
        m_SelectionGo.SetActive(IsSelected);
        m_EmptyGo.SetActive(EquipState == AttachState.eEmpty);

        EquipData equip = EquipState == AttachState.eAttached ? Player.Ins.Asset.GetObject<EquipData>(ProtoId, InsId) : null;
        m_EquipSprite.spriteName = equip != null ? equip.UISpriteName : string.Empty;
        m_EquipFrame.spriteName = equip != null ? equip.UIFrameName : "Default";
        // Equip levels are stored from 0 and shown from 1, as in PropItemCtrl.
        m_LevelLabel.text = equip != null ? "Lv" + (equip.Level + 1) : string.Empty;
    }
}
