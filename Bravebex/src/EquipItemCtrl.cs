using UnityEngine;
using IxvaZo;

/// <summary>
/// One equipment slot of KnightInfoPage: the worn equipment's sprite, frame and level, or the
/// empty slot, with the selection mark. The page sets the fields, then calls Refresh. GemItemCtrl
/// draws a gem slot the same way.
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

        int level = 0;
        IGameProperty item = EquipState == AttachState.eAttached ? FindAttached(out level) : null;
        m_EquipSprite.spriteName = item != null ? item.UISpriteName : string.Empty;
        m_EquipFrame.spriteName = item != null ? item.UIFrameName : "Default";
        m_LevelLabel.text = item != null ? "Lv" + level : string.Empty;
    }

    /// <summary>
    /// The attached item and the level shown for it.
    /// </summary>
    protected virtual IGameProperty FindAttached(out int shownLevel)
    {
        EquipData equip = Player.Ins.Asset.GetObject<EquipData>(ProtoId, InsId);
        // Equip levels are stored from 0 and shown from 1, as in PropItemCtrl.
        shownLevel = equip != null ? equip.Level + 1 : 0;
        return equip;
    }
}
