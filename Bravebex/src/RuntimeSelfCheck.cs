/*
 * Walks every IndirectReference held by a RootScene: the player and pet lists, each level list,
 * and every candidate in the infinite manager's level splits. One reference is checked per frame,
 * and a red line is written to a label for each whose gameObject is null. The object can be
 * dismissed through OnReturn only after the walk ends.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class RuntimeSelfCheck : MonoBehaviour
{
    public RootScene m_RootScene;
    public UILabel m_Label;
    public string m_OnGoingTips;
    public string m_CompleteTips;

    bool m_Completed;
    void Start()
    {
        m_Completed = false;
        StartCoroutine(DoCheck());
    }

    StringBuilder m_SB = new StringBuilder();
    IEnumerator DoCheck()
    {
        // Clears the builder so a restarted check does not append to earlier output.
        m_SB.Length = 0;
        AddLine(m_OnGoingTips);

        AddLine("Checking PlayerList...");
        foreach (IndirectReference ir in m_RootScene.m_PlayerList)
        {
            NullCheck(ir);
            // Yielding after each reference spreads the check over frames, so the label updates as
            // it runs; the number of frames equals the number of references checked.
            yield return null;
        }

        AddLine("Checking PetList...");
        foreach (IndirectReference ir in m_RootScene.m_PetList)
        {
            NullCheck(ir);
            yield return null;
        }

        AddLine("Checking BattleNormalLevels...");
        foreach (IndirectReference ir in m_RootScene.m_BattleNormalLevels)
        {
            NullCheck(ir);
            yield return null;
        }

        AddLine("Checking BattleHardLevels...");
        foreach (IndirectReference ir in m_RootScene.m_BattleHardLevels)
        {
            NullCheck(ir);
            yield return null;
        }

        AddLine("Checking CoinTrainingLevels...");
        foreach (IndirectReference ir in m_RootScene.m_CoinTrainingLevels)
        {
            NullCheck(ir);
            yield return null;
        }

        AddLine("Checking GemTrainingLevels...");
        foreach (IndirectReference ir in m_RootScene.m_GemTrainingLevels)
        {
            NullCheck(ir);
            yield return null;
        }

        AddLine("Checking EquipTrainingLevels...");
        foreach (IndirectReference ir in m_RootScene.m_EquipTrainingLevels)
        {
            NullCheck(ir);
            yield return null;
        }

        AddLine("Checking LevelSplits...");
        // Level splits are nested, so each split's Candidates list is walked in turn.
        foreach(SceneManagerInfinite.LevelSplit split in m_RootScene.m_SceneManagerInfinite.m_LevelSplits)
        {
            foreach(IndirectReference ir in split.Candidates)
            {
                NullCheck(ir);
                yield return null;
            }
        }

        m_Completed = true;
        AddLine(m_CompleteTips);
    }

    void NullCheck(IndirectReference ir)
    {
        // Unity's overloaded equality also treats destroyed objects as null, so those are reported
        // as well.
        if(ir.gameObject == null)
        {
            // The bracketed hex code and [-] colour this line red in the UILabel.
            AddLine("[FF0000]Null GameObject:" + ir.m_Name + "[-]");
        }
    }

    void AddLine(string str)
    {
        m_SB.AppendLine(str);
        // The whole text is rebuilt on each line, so the cost grows with the length of the output.
        m_Label.text = m_SB.ToString();
    }

    public void OnReturn()
    {
        // Calls made before the walk finishes are ignored, so the coroutine is never cut short by
        // the destroy.
        if (m_Completed)
        {
            Resources.UnloadUnusedAssets();
            Destroy(gameObject);
        }
    }
}
