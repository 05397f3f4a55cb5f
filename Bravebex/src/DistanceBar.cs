/*
 * Shows level progress on a slider and places checkpoint marker sprites along its fill. Start
 * caches the slider and computes the inner left and right edge midpoints of the foreground widget.
 * Every marker added after that is placed between those two points by its distance divided by
 * LevelEndDistance. Each frame, Update sets the slider to global distance over level end distance
 * and swaps each marker between its lit and unlit sprite names.
 */
using System.Collections.Generic;
using UnityEngine;

public class DistanceBar : MonoBehaviour
{
    public UISprite m_Prefab;
    public DistanceBarCheckPoint m_FlagEnd;
    public DistanceBarCheckPoint m_BossEnd;
    public Vector3 m_Offset;
    private struct Item
    {
        public UISprite sprite;
        public DistanceBarCheckPoint cp;
    }
    List<Item> m_CheckPoints;
    UISlider m_Slider;
    Vector3 m_LocalV0, m_LocalV1;
    void Start()
    {
        m_CheckPoints = new List<Item>();
        m_Slider = GetComponent<UISlider>();
        // Must run after the list and slider are assigned because Update reads both; the list is
        // still empty here, so only the slider value is set.
        Update();
        var widget = m_Slider.foregroundWidget;
        var handlePoints = widget.localCorners;
        var handleBorder = widget.border;
        // NGUI corners run bottom-left, top-left, top-right, bottom-right, so the left pair moves
        // right by the left border and the right pair moves left by the right border, keeping
        // markers inside the sprite's frame.
        handlePoints[0].x += handleBorder.x;
        handlePoints[1].x += handleBorder.x;
        handlePoints[2].x -= handleBorder.z;
        handlePoints[3].x -= handleBorder.z;
        // A marker at fraction 0 sits on the left edge midpoint and at 1 on the right edge
        // midpoint.
        m_LocalV0 = Vector3.Lerp(handlePoints[0], handlePoints[1], 0.5f);
        m_LocalV1 = Vector3.Lerp(handlePoints[2], handlePoints[3], 0.5f);
        // The end marker depends on whether the level has a child named "Layer boss"; it is always
        // the first entry in the list.
        AddCheckPoint(HasBoss() ? m_BossEnd : m_FlagEnd);
        var list = SceneManager.Instance.m_SceneLevel.m_DistanceBarCheckPoints;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                AddCheckPoint(list[i]);
            }
        }
    }

    void Update()
    {
        var schollDistance = SceneManager.Instance.m_GlobalDistance;
        var endDistance = SceneManager.Instance.m_SceneLevel.LevelEndDistance;
        var newValue = schollDistance / endDistance;
        m_Slider.value = newValue;
        for (int i = 0; i < m_CheckPoints.Count; i++)
        {
            var item = m_CheckPoints[i];
            // Checkpoints past the level end are clamped to it. With end 1000 and a checkpoint at
            // 1200, the marker lights once global distance reaches 1000.
            var distance = Mathf.Min(SceneManager.Instance.m_SceneLevel.LevelEndDistance, item.cp.m_Distance);
            var lit = distance <= SceneManager.Instance.m_GlobalDistance;
            SetSprite(item.sprite, lit ? item.cp.m_LitSpriteName : item.cp.m_UnlitSpriteName);
        }
    }
    void SetSprite(UISprite sprite, string name)
    {
        // Assigns only on change so lit markers are not reset every frame.
        if (!name.Equals(sprite.spriteName))
        {
            sprite.spriteName = name;
        }
    }
    void AddCheckPoint(DistanceBarCheckPoint cp)
    {
        var inst = NGUITools.AddChild(gameObject, m_Prefab.gameObject);
        var sprite = inst.GetComponent<UISprite>();
        // A checkpoint at 250 with end 1000 gives 0.25, a quarter of the way along; values past
        // the end clamp to 1.
        var per = Mathf.Clamp01(cp.m_Distance / SceneManager.Instance.m_SceneLevel.LevelEndDistance);
        sprite.spriteName = cp.m_UnlitSpriteName;
        sprite.transform.localPosition = Vector3.Lerp(m_LocalV0, m_LocalV1, per) + m_Offset;
        // One above the foreground depth so the marker draws over the fill.
        sprite.depth = m_Slider.foregroundWidget.depth + 1;
        // A size of 0 keeps the sprite's native pixel size; any other value makes a square of that
        // size.
        if (cp.m_SpriteSize == 0)
        {
            sprite.MakePixelPerfect();
        }
        else
        {
            sprite.SetDimensions(cp.m_SpriteSize, cp.m_SpriteSize);
        }
        m_CheckPoints.Add(new Item()
        {
            sprite = sprite,
            cp = cp
        });
    }

    bool HasBoss()
    {
        var t = SceneManager.Instance.m_SceneLevel.transform.FindChild("Layer boss");
        return t != null;
    }
}
