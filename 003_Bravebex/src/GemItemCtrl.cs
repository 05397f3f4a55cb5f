using UnityEngine;
using IxvaZo;

/// <summary>
/// One gem slot of KnightInfoPage: the set gem's sprite, frame and level, or the empty slot, with
/// the selection mark. The page sets the fields, then calls Refresh.
/// </summary>
public class GemItemCtrl : MonoBehaviour
{
    public enum AttachState
    {
        eEmpty,
        eAttached,
    }

    public int m_SlotId;
    public UISprite m_GemSprite;
    public UISprite m_GemFrame;
    public UILabel m_LevelLabel;
    public GameObject m_SelectionGo;
    public GameObject m_EmptyGo;

    [HideInInspector]
    public bool IsSelected;
    [HideInInspector]
    public int ProtoId;
    [HideInInspector]
    public AttachState EquipState;

    public void Refresh()
    {
        m_SelectionGo.SetActive(IsSelected);
        m_EmptyGo.SetActive(EquipState == AttachState.eEmpty);

        GemData gem = EquipState == AttachState.eAttached ? Player.Ins.Asset.GetObject<GemData>(ProtoId) : null;
        m_GemSprite.spriteName = gem != null ? gem.UISpriteName : string.Empty;
        m_GemFrame.spriteName = gem != null ? gem.UIFrameName : "Default";
        m_LevelLabel.text = gem != null ? "Lv" + gem.Level : string.Empty;
    }
}
