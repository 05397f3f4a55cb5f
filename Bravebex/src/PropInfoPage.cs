/*
 * Shows the details of one item id. Entering the page, or restoring saved page state, picks the
 * id; Refresh then looks up its model in ModelHub and fills one of two panels. An EquipModel gets
 * the weapon panel, which rebuilds its effect rows and resizes to fit them. Any other model gets
 * the plain prop panel with the player's owned count.
 */
using UnityEngine;
using System;
using IxvaZo;
using FendaTix;

public class PropInfoPage : BasePage
{
    [HideInInspector]
    public int m_PropId;

    public PropWindow m_PropWindow;
    public WeaponWindow m_WeaponWindow;

    public static PropInfoPage Ins;

    [Serializable]
    public class PropWindow
    {
        public GameObject m_Root;
        public UISprite m_PropSprite;
        public UISprite m_FrameSprite;
        public UILabel m_PropName;
        public UILabel m_PropDesc;
        public UILabel m_PropNum;
        /// <summary>
        /// Format string that receives the player's owned count as argument {0}.
        /// </summary>
        public string m_NumFormat;
    }

    [Serializable]
    public class WeaponWindow
    {
        public UIWidget m_Root;
        public UISprite m_PropSprite;
        public UISprite m_FrameSprite;
        public UILabel m_PropName;
        public UILabel m_PropDesc;
        public UILabel m_Quality;
        public UILabel m_Level;

        /// <summary>
        /// Cloned once per effect. Each clone needs a second UILabel as its first child, which
        /// receives the "+value" text.
        /// </summary>
        public UILabel m_DescPrefab;
        public Transform m_DescAnchor;

        /// <summary>
        /// Height of the weapon panel with no effect rows. Each row adds m_DescHeight: 3 effects
        /// give 270 + 3 * 28 = 354.
        /// </summary>
        public float m_DefaultHeight = 270f;
        public float m_DescHeight = 28f;
    }

    public override void Awake()
    {
        base.Awake();

        // for static ref
        Ins = this;
    }

    public override void OnEnter(PageEvent p)
    {
        base.OnEnter(p);
        // An id with no model is ignored, so the page keeps the previously selected or restored
        // id.
        if (p != null)
        {
            IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(p.IntParam);
            if (model != null)
            {
                m_PropId = p.IntParam;
            }
        }
        Refresh(null);
    }

    public override string PageSave()
    {
        string str = base.PageSave();
        str += m_PropId.ToString();
        str += ",";
        return str;
    }

    public override int PageLoad(string str, int start = 0)
    {
        start = base.PageLoad(str, start);
        // Reads up to the next comma. With start 4 in "xxxx42,", end is 6, the id is 42, and 7 is
        // returned for the next reader. A missing comma gives -1 and makes Substring throw.
        int end = str.IndexOf(',', start);
        m_PropId = int.Parse(str.Substring(start, end - start));
        return end + 1;
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
        IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(m_PropId);
        if (model == null)
            return;
        var equipModel = model as EquipModel;
        if (equipModel != null)
        {
            m_PropWindow.m_Root.SetActive(false);
            // Only one panel is active at a time, chosen by whether the model is an EquipModel.
            m_WeaponWindow.m_Root.gameObject.SetActive(true);
            // refresh weapon
            m_WeaponWindow.m_Quality.text = equipModel.Quality.ToString();
            m_WeaponWindow.m_Level.text = "1/" + equipModel.LevelMax;
            
            // clear previously added grid elements
            Utilities.DestoryAllChildren(m_WeaponWindow.m_DescAnchor.gameObject);

            int effectCnt = equipModel.EffectCnt;
            for (int i = 0; i < effectCnt; i++)
            {
                GameObject go = NGUITools.AddChild(m_WeaponWindow.m_DescAnchor.gameObject, m_WeaponWindow.m_DescPrefab.gameObject);
                go.GetComponent<UILabel>().text = equipModel.GetEffectName(i) + ": ";
                go.transform.GetChild(0).GetComponent<UILabel>().text = "+" + equipModel.GetEffectValue(1, i);
                // Rows stack downward from the anchor, with row i at y = -i * m_DescHeight.
                go.transform.localPosition = new Vector3(0, -i * m_WeaponWindow.m_DescHeight, 0);
            }
            // The panel grows so every row fits; the int cast drops any fraction.
            m_WeaponWindow.m_Root.height = (int)(m_WeaponWindow.m_DefaultHeight + effectCnt * m_WeaponWindow.m_DescHeight);

            m_WeaponWindow.m_PropSprite.spriteName = model.UISpriteName;
            m_WeaponWindow.m_FrameSprite.spriteName = model.UIFrameName;
            m_WeaponWindow.m_PropName.text = model.Name;
            m_WeaponWindow.m_PropDesc.text = UIUtilities.ParseNewLine(UIUtilities.ColorNumeric(model.Desc, UIUtilities.UIFontColor.Green));
        }
        else
        {
            m_PropWindow.m_Root.SetActive(true);
            m_WeaponWindow.m_Root.gameObject.SetActive(false);
            // refresh prop
            m_PropWindow.m_PropSprite.spriteName = model.UISpriteName;
            m_PropWindow.m_FrameSprite.spriteName = model.UIFrameName;
            m_PropWindow.m_PropName.text = model.Name;
            m_PropWindow.m_PropDesc.text = UIUtilities.ParseNewLine(UIUtilities.ColorNumeric(model.Desc, UIUtilities.UIFontColor.Green));
            m_PropWindow.m_PropNum.text = string.Format(m_PropWindow.m_NumFormat, Player.Ins.Asset.Count(m_PropId));
        }
    }
}
