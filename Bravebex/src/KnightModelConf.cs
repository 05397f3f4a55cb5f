/*
 * Loads knight models once per run from the base table and the per-knight level and star tables
 * set in the inspector. conf[i] supplies both the tables and the prefabs for the model whose Index
 * is i. When a model is missing, the loop returns early and no models are registered.
 */
#define AUTOLOG

using System.Collections.Generic;
using UnityEngine;
using FendaTix;
using System;

/* Prefab对应的数据 */
public class KnightModelConf : MonoBehaviour
{
    [Serializable]
	public class KnightLocalData
	{
		public GameObject UIPrefab;
		public GameObject Lottery;
		public UIBackgroundCtrl UIBackground;
		public DynamicTextAsset LevelTable;
		public DynamicTextAsset StarTable;
	}
	public DynamicTextAsset BaseInfo;
	public KnightLocalData[] conf;

	void Awake()
	{
		if (s_Initialized)
		{
			return;
		}

		// The static flag stops the data from being loaded again when another instance wakes,
		// including one in a later scene.
		Load();
		s_Initialized = true;
	}

	private static bool s_Initialized = false;

	void Load()
	{
		string km = BaseInfo.text;
		List<string> lv = new List<string>();
		List<string> vm = new List<string>();
		foreach(var l in conf)
		{
			// The list order follows conf, which LoadFromCsv matches against each model's Index.
			lv.Add(l.LevelTable.text);
			vm.Add(l.StarTable.text);
		}
		List<KnightModel> list = FendaTix.KnightModel.LoadFromCsv(km, lv, vm);
        for (int i = 0; i < conf.Length; ++i)
        {
            KnightModel bm = list.Find(x => { return (x.Index == i); });
            if (bm == null)
            {
                FendaTix.DataUtilities.LogError(string.Format("model level table with index {0} not found", i));
                return;
            }
			bm.UIPrefab = conf[i].UIPrefab;
			bm.UIBackground = conf[i].UIBackground;
			bm.Lottery = conf[i].Lottery;
        }
        // Models are added only after every prefab is attached.
        foreach (var l in list)
        {
            ModelHub.Ins.AddModel(l);
        }
	}
}
