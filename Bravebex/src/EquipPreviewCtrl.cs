using UnityEngine;
using IxvaZo;

/// <summary>
/// Large preview of one equipment: sprite, frame, name, level and effects. Setting EquipAttached
/// redraws at once; null clears it.
/// </summary>
public class EquipPreviewCtrl : MonoBehaviour
{
    public UISprite m_PreviewTarget;
    public UISprite m_PreviewFrame;
    public UILabel m_NameLabel;
    public UILabel m_LevelLabel;
    public UILabel[] m_EffectNames;
    public UILabel[] m_EffectValues;

    private EquipData m_EquipAttached;

    public EquipData EquipAttached
    {
        get { return m_EquipAttached; }
        set
        {
            m_EquipAttached = value;
            Refresh();
        }
    }

    private void Refresh()
    {
        EquipData equip = m_EquipAttached;
        m_PreviewTarget.spriteName = equip != null ? equip.UISpriteName : string.Empty;
        m_PreviewFrame.spriteName = equip != null ? equip.UIFrameName : "Default";
        m_NameLabel.text = equip != null ? equip.Name : string.Empty;
        m_LevelLabel.text = equip != null ? "Lv" + (equip.Level + 1) : string.Empty;
        if (equip != null)
            UIDisplayData.Ins.SetLabelColor(m_NameLabel, equip.ColorGrade);

        // Effect labels past the equipment's effect count are hidden, as in the gem preview.
        for (int i = 0; i < m_EffectNames.Length; i++)
        {
            bool shown = equip != null && i < equip.GetEffectCnt();
            m_EffectNames[i].enabled = shown;
            m_EffectValues[i].enabled = shown;
            if (shown)
            {
                m_EffectNames[i].text = equip.GetEffectName(i) + ":";
                m_EffectValues[i].text = "+" + equip.GetEffectValue(i);
            }
        }
    }
}
