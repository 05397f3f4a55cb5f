/*
 * Keeps the skill icons and level labels of the knight chosen by UIActorCtrl.Ins.ViewIndex up to
 * date every frame. When a skill is clicked, it shows that skill's description in a floating tip.
 * Below max star level, the tip also shows the description for the next star level.
 */
using UnityEngine;
using IxvaZo;

public class KnightSkillCtrl : MonoBehaviour {
    public UISprite[] m_SkillSprites;
    public UILabel[] m_SkillLabels;
    public string m_LevelFormat = "Lv{0}";

    void Update() {
        KnightData data = Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        
        // Slots beyond the knight's talent sprites are blanked; with 3 sprite slots and 2 names,
        // the third slot gets an empty sprite name.
        int t = data.TalentSkillSprite.Length;
        for (int i = 0; i < m_SkillSprites.Length; ++i) {
            m_SkillSprites[i].spriteName = (i < t) ? data.TalentSkillSprite[i] : string.Empty;
        }

        for (int i = 0; i < m_SkillLabels.Length; ++i) {
            // Every label shows the same star-level text; with the default format and a
            // StarLevelNumber of 5, each reads "Lv5".
            m_SkillLabels[i].text = string.Format(m_LevelFormat, data.StarLevelNumber);
        }
    }

    public void OnSkillClicked(QsUIParam param) {
        int index = param.IntParam;

        KnightData skillD = Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];

        string[] skillDescs = skillD.TalentSkillDesc;

        // A clicked index past the knight's descriptions does nothing.
        if (index >= skillDescs.Length) return;

        string desc = skillDescs[index];

        if (!skillD.IsMaxStarLevel)
        {
            FendaTix.KnightModel skillM = FendaTix.ModelHub.Ins.GetModel<FendaTix.KnightModel>(skillD.ProtoID);
            // The next level's text comes from the knight's model at StarLevel + 1, is indexed by
            // the same slot, and is placed after a blank line.
            string[] nextDesc = skillM.GetTalentSkillDesc(skillD.StarLevel + 1);

            desc += "\n\n";

            desc += nextDesc[index];
        }

        // The touch position is set before ShowText, for the tip that follows.
        FloatingTips.Ins.InitTouchPosition();
        FloatingTips.Ins.ShowText(desc);
    }
}
