/*
 * Shows short floating text messages that rise and fade, then destroy themselves after m_LifeTime
 * seconds. A static Show call forwards to the instance that last ran Awake. Update animates all
 * live items using unscaled time, so messages keep moving while the game is paused through
 * timeScale.
 */
using UnityEngine;
using System.Collections.Generic;

public class TipsBox : MonoBehaviour
{
    struct Item
    {
        public UILabel item;
        public float time;
    }

    public UILabel m_TipsItemPrefab;
    public float m_SpeedScale = 50;
    public AnimationCurve m_SpeedCurve;
    public AnimationCurve m_AlphaCurve;
    public float m_LifeTime = 1f;
    public float m_MinInterval = 0.3f;
    public Vector2 m_BorderSize = new Vector2(60, 20);

    List<Item> m_Items = new List<Item>();

    string m_LastMsg;
    float m_LastMsgTime;

    static TipsBox m_TipsBox;

    void Awake()
    {
        m_TipsBox = this;
    }

    void Update()
    {
        for (int i = 0; i < m_Items.Count; )
        {
            Item item = m_Items[i];
            // Normalised age from 0 to 1 across the lifetime; with a lifetime of 1, an item shown
            // 0.25 s ago evaluates both curves at 0.25.
            float frame = (Time.unscaledTime - item.time) / m_LifeTime;

            item.item.transform.localPosition += new Vector3(0, m_SpeedCurve.Evaluate(frame)) * m_SpeedScale * Time.unscaledDeltaTime;
            item.item.alpha = m_AlphaCurve.Evaluate(frame);

            if (frame >= 1)
            {
                NGUITools.Destroy(item.item.gameObject);
                // The index advances only when nothing was removed, so the next item shifts into
                // slot i.
                m_Items.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    void DoShow(string msg, bool forceShow)
    {
        // The same message repeated within m_MinInterval of the last shown one is dropped unless
        // forced. Dropped calls do not reset the timer.
        if (!forceShow && msg.Equals(m_LastMsg) && Time.unscaledTime - m_LastMsgTime < m_MinInterval)
            return;

        GameObject go = NGUITools.AddChild(gameObject, m_TipsItemPrefab.gameObject);
        UILabel label = go.GetComponent<UILabel>();
        label.text = msg;

        // The prefab's first child sprite is sized to the label plus the border, for example a
        // 200x30 label becomes 260x50.
        UISprite sprite = go.transform.GetChild(0).GetComponent<UISprite>();
        sprite.width = label.width + (int)m_BorderSize.x;
        sprite.height = label.height + (int)m_BorderSize.y;

        Item item = new Item();
        item.item = label;
        item.time = Time.unscaledTime;
        m_Items.Add(item);

        m_LastMsgTime = Time.unscaledTime;
        m_LastMsg = msg;
    }

    public static void Show(string msg, bool forceShow = false)
    {
        m_TipsBox.DoShow(msg, forceShow);
    }
}
