/*
 * Loads pet models once per run, following the same steps as the knight loader. The base table and
 * each conf entry's level and star tables go to PetModel.LoadFromCsv. Prefabs from conf[i] are
 * attached to the pet whose Index is i, and then every pet is registered in ModelHub. If any index
 * is unmatched, the method returns before registering anything.
 */
#define AUTOLOG

using System.Collections.Generic;
using UnityEngine;
using FendaTix;
using System;

/* Prefab对应的数据 */
public class PetModelConf : MonoBehaviour
{
    [Serializable]
    public class PetLocalData
    {
        public GameObject UIPrefab;
        public GameObject Lottery;
        public UIBackgroundCtrl UIBackground;
        public DynamicTextAsset LevelTable;
        public DynamicTextAsset StarTable;
    }
    public DynamicTextAsset BaseInfo;
    public PetLocalData[] conf;

    void Awake()
    {
        // The flag is static, so only the first instance to wake loads the data.
        if (s_Initialized)
        {
            return;
        }

        Load();
        s_Initialized = true;
    }

    private static bool s_Initialized = false;

    void Load()
    {
        string km = BaseInfo.text;
        List<string> lv = new List<string>();
        List<string> vm = new List<string>();
        foreach (var l in conf)
        {
            lv.Add(l.LevelTable.text);
            vm.Add(l.StarTable.text);
        }
        List<PetModel> list = FendaTix.PetModel.LoadFromCsv(km, lv, vm);
        for (int i = 0; i < conf.Length; ++i)
        {
            // conf position i must equal some pet's Index, otherwise loading stops here with an
            // error.
            PetModel bm = list.Find(x => { return (x.Index == i); });
            if (bm == null)
            {
                FendaTix.DataUtilities.LogError(string.Format("model level table with index {0} not found", i));
                return;
            }
            bm.UIPrefab = conf[i].UIPrefab;
            bm.UIBackground = conf[i].UIBackground;
            bm.Lottery = conf[i].Lottery;
        }
        foreach (var l in list)
        {
            ModelHub.Ins.AddModel(l);
        }
    }
}
