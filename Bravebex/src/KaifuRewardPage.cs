/*
 * Builds a list of daily reward entries from a CSV text asset and shows each entry's progress.
 * Awake parses the asset once through GetDayRewards and has AddItems create one prefab child per
 * day under the grid, keeping each controller in m_ItemCtrlList. Each time the page is entered,
 * UpdateItems sets every entry's state from the main-line gift id and the grid is repositioned.
 * RemoveItems clears a grid by detaching its children and then destroying them.
 */
using System.Collections.Generic;
using UnityEngine;

public class KaifuRewardPage : BasePage
{
    public KaiFuRewardItemCtrl m_ItemPrefab;
    public UIGrid m_Container;

    public DynamicTextAsset m_RewardConfigs;

    /// <summary>
    /// Filled in Awake with one controller per parsed day; index i holds day i + 1, which
    /// UpdateItems relies on.
    /// </summary>
    List<KaiFuRewardItemCtrl> m_ItemCtrlList;

    /// <summary>
    /// One day's rewards as parallel lists: rewards[k] is an id and counts[k] is its amount.
    /// </summary>
    class DayReward
    {
        public List<int> rewards = new List<int>();
        public List<int> counts = new List<int>();
    }

    List<DayReward> GetDayRewards()
    {
        List<DayReward> dayrewards = new List<DayReward>();
        string[,] grid = CSVReader.SplitCsvGrid(m_RewardConfigs.text, false);

        // Reads column 1 from row 2 up to, but not including, the index GetUpperBound(1) returns;
        // empty cells are skipped, so day numbers follow list position rather than row.
        for (int row = 2; row < grid.GetUpperBound(1); row++)
        {
            string rewardsStr = grid[1, row];
            if (string.IsNullOrEmpty(rewardsStr))
                continue;
            // Cell format is entries split by '|', each as id:count; for example "101:5|102:3"
            // gives rewards [101, 102] and counts [5, 3]. A malformed entry makes int.Parse or the
            // index throw.
            string[] rewardLines = rewardsStr.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            DayReward dayReward = new DayReward();
            for (int rowInner = 0; rowInner < rewardLines.Length; rowInner++)
            {
                string[] line = rewardLines[rowInner].Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
                dayReward.rewards.Add(int.Parse(line[0]));
                dayReward.counts.Add(int.Parse(line[1]));
            }

            dayrewards.Add(dayReward);
        }
        return dayrewards;
    }

    void AddItems(List<DayReward> dayrewards)
    {
        for (int i = 0; i < dayrewards.Count; i++)
        {
            GameObject goinst = NGUITools.AddChild(m_Container.gameObject, m_ItemPrefab.gameObject);
            KaiFuRewardItemCtrl ctrl = goinst.GetComponent<KaiFuRewardItemCtrl>();
            ctrl.SetParams(this, i + 1, dayrewards[i].rewards, dayrewards[i].counts);

            m_ItemCtrlList.Add(ctrl);
        }
    }

    void RemoveItems(UIGrid grid)
    {
        // Children are copied to a list first so that destroying them does not change the
        // transform while it is being enumerated.
        List<GameObject> childGos = new List<GameObject>();
        foreach (Transform child in grid.transform)
        {
            childGos.Add(child.gameObject);
        }
        grid.transform.DetachChildren();

        foreach (GameObject childGo in childGos)
        {
            grid.RemoveChild(childGo.transform);
            NGUITools.Destroy(childGo);
        }
    }

    void UpdateItems()
    {
        for (int i = 0; i < m_ItemCtrlList.Count; i++)
        {
            KaiFuRewardItemCtrl item = m_ItemCtrlList[i];
            KaiFuRewardItemCtrl.State targetState = KaiFuRewardItemCtrl.State.eNone;
            if(IxvaZo.GiftDataHub.Ins.MainLineGift != null)
            {
                // Example: with MainLineGift.Id 3, days 1 and 2 become eCollected, day 3 eNextDay
                // and later days stay eNone; a null MainLineGift leaves every item eNone.
                if (i + 1 < IxvaZo.GiftDataHub.Ins.MainLineGift.Id)
                    targetState = KaiFuRewardItemCtrl.State.eCollected;
                else if (i + 1 == IxvaZo.GiftDataHub.Ins.MainLineGift.Id)
                    targetState = KaiFuRewardItemCtrl.State.eNextDay;
            }
            item.SetState(targetState);
        }
    }

    public override void Awake()
    {
        base.Awake();

        m_ItemCtrlList = new List<KaiFuRewardItemCtrl>();
        AddItems(GetDayRewards());
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        UpdateItems();
        m_Container.Reposition();
    }
}
