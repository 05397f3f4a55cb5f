/*
 * Turns CSV text assets into balancing tables on Awake and answers lookups by level name. Level
 * rows hold per-enemy BaseAIData, which InitializeBaseAIParams writes onto a BaseAI. That scales
 * life and attack by the player's AICoff and prunes the AI's skill and drop lists to those the
 * table names. Elements are bit flags 1, 2, 4, 8 and 16 that index a 5x5 multiplier table read by
 * GetElementDamageData. The MaChe, drop and star tables are optional; the level and element tables
 * are read without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NumericalData : MonoBehaviour 
{
    public DynamicTextAsset m_LevelCSVData;
    public DynamicTextAsset m_StarRatingCSVData;
    public DynamicTextAsset m_ElementDamageCSVData;
    public DynamicTextAsset m_LevelMaCheCSVData;
	public DynamicTextAsset m_LevelDropCSVData;

    private Dictionary<string, LevelData> m_LevelData;
	private Dictionary<string, LevelDropData> m_LevelDropData;
    private float[] m_StarRatingData;
    private float[,] m_ElementDamageData;
    private Dictionary<string, LevelMaCheData> m_LevelMaCheData;

    /// <summary>
    /// The flag at index i matches row and column i of the element table.
    /// </summary>
    private static int[] elements = { 1, 2, 4, 8, 16 };

    void Awake()
    {
        InitializeLevelData();
        InitializeElementDamageData();
        InitializeStarRatingData();
        InitializeLevelMaCheData();
		InitializeLevelDropData();
    }

    void InitializeLevelMaCheData()
    {
        if (DynamicTextAsset.IsNull(m_LevelMaCheCSVData))
        {
            return;
        }

        m_LevelMaCheData = new Dictionary<string, LevelMaCheData>();

        var split = CSVReader.SplitCsvGrid(m_LevelMaCheCSVData.text, true);

        // Grid values are read as [column, row]; rows 0 and 1 are headers, so data starts at row
        // 2.
        for (int x = 2; x < split.GetUpperBound(1); x++)
        {
            var name = (string)split.GetValue(0, x);

            if (string.IsNullOrEmpty(name))
            {
                continue;
            }

            // Rows missing a name or a life are skipped, and the name is trimmed before use as a
            // key.
            var life = (string)split.GetValue(1, x);
            if (string.IsNullOrEmpty(life))
            {
                continue;
            }

            // float.Parse throws on a malformed number, and Add throws on a repeated level name.
            var life_f = float.Parse(life);

            LevelMaCheData data = new LevelMaCheData();
            data.life = life_f;

            m_LevelMaCheData.Add(name.Trim(), data);
        }
    }

	#region csv config file
	void InitializeLevelDropData()
	{
		// Created even without a CSV, so GetLevelDropData can look up without a null check, unlike
		// GetLevelMaCheData.
		m_LevelDropData = new Dictionary<string, LevelDropData>();

		if (!DynamicTextAsset.IsNull(m_LevelDropCSVData))
		{
			var split = CSVReader.SplitCsvGrid(m_LevelDropCSVData.text, true);
			// This table has one header row; the level-name key is not trimmed, and columns 1 and
			// 2 give chest ID and probability.
			for (int x=1;x<split.GetUpperBound(1);x++)
			{
				string levelName = (string)split.GetValue(0,x);
				if (string.IsNullOrEmpty(levelName))
				{
					continue;
				}
				var data = new LevelDropData();
				data.chestID = int.Parse(split.GetValue(1,x).ToString());
				data.probability = float.Parse(split.GetValue(2,x).ToString());
				m_LevelDropData.Add(levelName,data);
			}

		}
	}

    /// <summary>
    /// Each data row is a level named in column 0. Each later column is one attribute, labelled in
    /// row 1, of the enemy whose type heads row 0 of that column, or of the last column before it
    /// that had one. With row 0 ",EnemyA,,", row 1 ",血量,攻击,属性" and row 2 "Level1,100,20,火", Level1
    /// maps EnemyA to life 100, attack 20 and elements 2.
    /// </summary>
    void InitializeLevelData()
    {
        m_LevelData = new Dictionary<string, LevelData>();

        var split = CSVReader.SplitCsvGrid(m_LevelCSVData.text, true);
        
        LevelData levelData = null;
        BaseAIData baseAIData = null;

        for (int x = 2; x < split.GetUpperBound(1); x++)
        {
            for (int y = 0; y < split.GetUpperBound(0); y++)
            {
                var value = (string)split.GetValue(y, x);
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                if (y == 0)
                {
                    levelData = new LevelData();
                    m_LevelData.Add(value.Trim(), levelData);
                }
                else
                {
                    var enemyType = (string)split.GetValue(y, 0);

                    if (!string.IsNullOrEmpty(enemyType))
                    {
                        baseAIData = new BaseAIData();
                        levelData.Add(enemyType.Trim(), baseAIData);
                    }

                    // Cells under an unknown label are ignored.
                    var name = ((string)split.GetValue(y, 1)).Trim();

                    switch (name)
                    {
                        case "血量":
                            baseAIData.life = float.Parse(value);
                            break;
                        case "攻击":
                            baseAIData.attack = float.Parse(value);
                            break;
                        case "属性":
                            // Reset first, then one bit is set per element character found: "火水"
                            // gives 2 | 8 = 10.
                            baseAIData.elements = 0;
                            if (value.Contains("风"))
                            {
                                baseAIData.elements |= 1;
                            }
                            if (value.Contains("火"))
                            {
                                baseAIData.elements |= 2;
                            }
                            if (value.Contains("暗"))
                            {
                                baseAIData.elements |= 4;
                            }
                            if (value.Contains("水"))
                            {
                                baseAIData.elements |= 8;
                            }
                            if (value.Contains("光"))
                            {
                                baseAIData.elements |= 16;
                            }
                            break;
                        case "技能":
                            // Skill names are split on ';' and trimmed only later, when matched in
                            // InitializeSkills.
                            baseAIData.skills = value.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                            break;
                        case "掉落":
                            var list = new List<DropData>();
                            string[] dropData = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string drop in dropData)
                            {
                                // Each drop reads "name(probability min max)": "Coin(50 1 3)"
                                // gives item "Coin", probability 50, minNum 1 and maxNum 3. The
                                // last character is taken as the closing bracket.
                                var start = drop.IndexOf('(');
                                var item = drop.Substring(start + 1, drop.Length - start - 2);
                                var oddsAndNum = item.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                var data = new DropData();

                                data.item = drop.Substring(0, start).Trim();
                                data.probability = int.Parse(oddsAndNum[0]);
                                data.minNum = int.Parse(oddsAndNum[1]);
                                data.maxNum = int.Parse(oddsAndNum[2]);

                                list.Add(data);
                            }
                            baseAIData.drops = list.ToArray();
                            break;
                        case "格挡":
                            baseAIData.shield = float.Parse(value);
                            break;
                        case "等级":
                            baseAIData.level = int.Parse(value);
                            break;
                    }
                }
            }
        }
    }

    void InitializeElementDamageData()
    {
        var split = CSVReader.SplitCsvGrid(m_ElementDamageCSVData.text, true);

        // 五行相克表
        this.m_ElementDamageData = new float[5, 5];

        // CSV rows 1-5 and columns 1-5 hold the table. Each cell is stored at [column-1, row-1] as
        // a percentage, so "150" becomes 1.5, and empty cells stay 0.
        for (int x = 1; x < 6; x++)
        {
            for (int y = 1; y < 6; y++)
            {
                var value = (string)split.GetValue(y, x);
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                var item = float.Parse(value);
                m_ElementDamageData[y - 1, x - 1] = item * 0.01f;
            }
        }
    }

    void InitializeStarRatingData()
    {
        if (!DynamicTextAsset.IsNull(m_StarRatingCSVData))
        {
            var split = CSVReader.SplitCsvGrid(m_StarRatingCSVData.text, true);

            // Three values from column 1, rows 1 to 3; without the CSV, GetStarRatingData returns
            // null.
            this.m_StarRatingData = new float[3];
            for (int x = 0; x < 3; x++)
            {
                var value = ((string)split.GetValue(1, x + 1)).Trim();
                m_StarRatingData[x] = float.Parse(value);
            }
        }
    }
	#endregion csv config file

    public LevelMaCheData GetLevelMaCheData(string levelname)
    {
        if (m_LevelMaCheData != null)
        {
            var key = levelname;
            if (m_LevelMaCheData.ContainsKey(key))
            {
                return m_LevelMaCheData[key];
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike the MaChe lookup, there is no null check, since m_LevelData is always built in Awake.
    /// </summary>
    public LevelData GetLevelData(string levelname)
    {
        var key = levelname;
        if (m_LevelData.ContainsKey(key)) 
        {
            return m_LevelData[key];
        }

        return null;
    }

	public LevelDropData GetLevelDropData(string levelname)
	{
		var key = levelname;
		if (m_LevelDropData.ContainsKey(key))
			return m_LevelDropData[key];
		return null;
	}
    public float[] GetStarRatingData()
    {
        return m_StarRatingData;
    }

    public float GetElementDamageData(int caster, int target)
    {
        // Zero means no element, so there is no bonus at all.
        if (caster == 0 || target == 0)
        {
            return 0;
        }

        float result = 0;

        // The table is read as [target, caster], so CSV rows are casters and columns are targets.
        // For each caster element the best entry against any target element is taken, and these
        // are summed. Caster fire and water (2 | 8) against dark (4), with entries 1.5 and 0.8,
        // gives 2.3. Because emm starts at 0, negative entries never lower the result.
        for (int y = 0; y < elements.Length; y++)
        {
            if ((caster & elements[y]) != 0)
            {
                float emm = 0f;

                for (int x = 0; x < elements.Length; x++)
                {
                    if ((target & elements[x]) != 0)
                    {
                        emm = Mathf.Max(m_ElementDamageData[x, y], emm);
                    }
                }

                result += emm;
            }
        }

        return result;
    }

    public class DropData
    {
        public string item;
        public int probability;
        public int minNum;
        public int maxNum;
    }

    public class BaseAIData
    {
        public float life;
        public float attack;
        public float shield;
        public int elements;
        public int level;
        public string[] skills;
        public DropData[] drops;

        public void InitializeBaseAIParams(BaseAI ai)
        {
            // AICoff is added to 1, so an AICoff of 0.2 turns a life of 100 into 120; LifeCur
            // starts full.
            var coff = 1 + CharacterController2D.Instance.AICoff; 

            ai.m_BattleData.LifeMax = life * coff;
            ai.m_BattleData.LifeCur = life * coff;
            ai.m_BattleData.BaseAttack = attack * coff;
            ai.m_BattleData.Elements = (ElementAttribute)elements;
            ai.m_BloodBarParams.Level = level;
            ai.m_ShieldDamageRatio = shield;

            InitializeSkills(ai);
            InitializeDrops(ai);
        }

        /// <summary>
        /// Changes the AI's lists in place, including every special skill list of a SpecialAI.
        /// </summary>
        void InitializeSkills(BaseAI ai)
        {
            InitializeSkills(ai.m_Skills);

            var special = ai as SpecialAI;
            if (special != null)
            {
                for (int i = 0; i < special.m_SpecialSkills.Count; i++)
                {
                    var skillList = special.m_SpecialSkills[i].SpecialSkills;
                    InitializeSkills(skillList);
                }
            }            
        }

        void InitializeSkills(List<GameObject> list)
        {
            // The index advances only when an item is kept, because RemoveAt shifts the next item
            // into slot i. With no skills listed, every skill is removed.
            for (int i = 0; i < list.Count;)
            {
                bool exist = false;

                if (skills != null)
                {
                    for (int x = 0; x < skills.Length; x++)
                    {
                        if (list[i].name.Equals(skills[x].Trim()))
                        {
                            exist = true;
                            break;
                        }
                    }
                }

                if (!exist)
                {
                    list.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        void InitializeDrops(BaseAI ai)
        {
            // Listed props take the CSV probability and counts. Unlisted props are removed, and so
            // are all of them when the level has no drops. Names must match exactly, since only
            // the CSV side was trimmed.
            for (int i = 0; i < ai.m_DropProps.Count; )
            {
                BaseAI.DropData drop = ai.m_DropProps[i];
                var exist = false;

                if (drops != null)
                {
                    for (int x = 0; x < drops.Length; x++)
                    {
                        DropData item = drops[x];
                        if (drop.prop.name.Equals(item.item))
                        {
                            drop.probability = item.probability;
                            drop.minNum = item.minNum;
                            drop.maxNum = item.maxNum;
                            exist = true;
                            break;
                        }
                    }
                }

                if (!exist)
                {
                    ai.m_DropProps.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Maps enemy type names to their data for one level.
    /// </summary>
    public class LevelData : Dictionary<string, BaseAIData>
    {
        /// <summary>
        /// Null when the level has no entry for this AI's m_TypeName.
        /// </summary>
        public BaseAIData GetBaseAIData(BaseAI ai)
        {
            if (this.ContainsKey(ai.m_TypeName))
            {
                return this[ai.m_TypeName];
            }
            else
            {
                return null;
            }
        }
    }

    public class LevelMaCheData
    {
        public float life;
    }
	public class LevelDropData
	{
		public float probability;
		public int chestID;
	}
}
