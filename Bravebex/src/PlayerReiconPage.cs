/*
 * Lets the player pick a new portrait from a grid built the first time the page is entered. Each
 * row is an instance of the aligner prefab, filled with item prefabs up to that prefab's
 * maxPerLine. Clicking an item sends a reicon operation carrying the item's index, waits for it,
 * and goes back on success.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerReiconPage : BasePage
{
    public UIGrid m_Grid;
    public UnityEngine.GameObject m_AlignerPrefab;
    public UnityEngine.GameObject m_ItemPrefab;

    private List<UnityEngine.GameObject> m_Aligners = new List<UnityEngine.GameObject>();
    private List<PortraitItemCtrl> m_Items = new List<PortraitItemCtrl>();

    private bool initialized = false;

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        // The grid is built only once; later entries reuse the same items.
        if (!initialized) {
            RearrangeItems();
            initialized = true;
        }
    }

    /// <summary>
    /// Destroys every item and row and empties both lists, so a rebuild never leaves duplicates
    /// behind.
    /// </summary>
    private void Reset()
    {
        foreach (PortraitItemCtrl item in m_Items) {
            NGUITools.Destroy(item.gameObject);
        }
        m_Items.Clear();

        foreach (var line in m_Aligners) {
            NGUITools.Destroy(line);
        }
        m_Aligners.Clear();
    }

    private void RearrangeItems()
    {
        Reset();

        UIGrid alignTemplate = m_AlignerPrefab.GetComponent<UIGrid>();
        int maxPerLine = alignTemplate.maxPerLine;
        UnityEngine.GameObject curLine = null;
        int numAdded = 0;
        for (int idx =0; idx < UIDisplayData.Ins.PortraitNames.Length; idx++) {
            // A new row starts whenever the count is a multiple of maxPerLine. Example: with 4 per
            // line and 10 portraits, items 0, 4 and 8 open rows, giving rows of 4, 4 and 2.
            if (numAdded % maxPerLine == 0) {
                curLine = NGUITools.AddChild(m_Grid.gameObject, m_AlignerPrefab);
                m_Aligners.Add(curLine);
            }
            UnityEngine.GameObject obj = NGUITools.AddChild(curLine, m_ItemPrefab);
            PortraitItemCtrl itemCtrl = obj.GetComponent<PortraitItemCtrl>();
            itemCtrl.OnClickListeners += this.OnItemClicked;
            // The id is the index into PortraitNames, and that index is what the operation sends.
            itemCtrl.PortraitId = idx;
            itemCtrl.SpriteName = UIDisplayData.Ins.PortraitNames[idx];
            m_Items.Add(itemCtrl);

            numAdded++;
        }
    }

    private void OnItemClicked(PortraitItemCtrl itemCtrl)
    {
        // Send NetOp
        IxvaZo.IOperation op = new IxvaZo.OpPlayerReicon(itemCtrl.PortraitId);
        op.Execute();
        WaitOperation(op, OnReiconDone, true);
    }

    private void OnReiconDone(IxvaZo.IOperation op)
    {
        if (op.Result.IsAllRight) {
            m_PageManager.GoBack();
        } else {
            // On failure, the shared handler receives this same callback alongside the failed
            // operation.
            HandleCommonException(op, OnReiconDone);
            return;
        }
    }
    
}
