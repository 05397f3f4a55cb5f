/*
 * Health bar for the PK boss, with colour layers, a trailing transition strip, name and level
 * labels, and a buff list. Each frame, UpdateCurrentPortait registers the current PKBossAIMO's
 * battle data if it is new and makes that entry the target. UpdateBar then redraws static info on
 * a target change and the health values each frame. Health is split into ColorCount layers. The
 * slider shows the fill within the current layer, the second bar beneath shows the next lower
 * layer's colour, and m_Mul shows the layer count. ResetBar clears the targets and hides the bar;
 * ClearBloodBar also forgets registered characters.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Bravebex.BattleSystem.Model.AI;

public class PKBossBloodBar : MonoBehaviour
{
    public float m_TransitionSpeed = 10f;
    public float m_HideDelay = 0.5f;

    public List<Color> m_ColorList;

    public GameObject m_Container;
    public UISprite m_SecondBloodBar;
    public UITexture m_Portrait;
    public UISlider m_Slider;
    public UILabel m_MobName;
    public UILabel m_LevelName;
    public UILabel m_Mul;
    public UIWidget m_Transition;

    public BuffList m_BuffList;
    public string m_DefaultPortrait = "default_mob_portrait";
    public string m_NameFormat = "Lv {0} {1}";
    public string m_LevelFormat = "Lv {0}";

    public GameObject portait0;
    public GameObject portait1;
    public GameObject portait2;

    public class PKBossInfo
    {
        public BattleData m_BattleData = null;
        public BloodBarParams m_BloodBarParams;
        public BuffPool m_Buffers;
    }

    /// <summary>
    /// Registered bosses, matched by battle data reference.
    /// </summary>
    List<PKBossInfo> characters = new List<PKBossInfo>();
    protected PKBossInfo m_LastTarget = null;
    private PKBossInfo m_CurrentTarget = null;

    private StringBuilder m_StrBuilder = new StringBuilder();
    private float m_CurrentTransitionValue;
    /// <summary>
    /// -1 marks that nothing has been drawn yet, so the next UpdateData call draws.
    /// </summary>
    private float m_LastLife = -1;

    public void ClearBloodBar()
    {
        characters.Clear();
        ResetBar();
        m_Container.SetActive(true);
        // After the reset, the container is shown again with a full single-layer bar (1 of 1, one
        // colour) until a target arrives.
        UpdateData(1, 1, 1);
    }

    void Update()
    {
        UpdateCurrentPortait();
        UpdateBar(m_CurrentTarget);
    }

    void UpdateCurrentPortait()
    {
        // The current PKBossAIMO is added as one when its battle data is not registered yet.
        if (PKBossAIMO.Instance != null && GetBossInfoByBattleData(PKBossAIMO.Instance.m_BattleData) == null)
        {
            // Only entries added here get a buff pool; AddCharacterData leaves it null.
            var info = new PKBossInfo();
            info.m_BloodBarParams = PKBossAIMO.Instance.m_BloodBarParams;
            info.m_BattleData = PKBossAIMO.Instance.m_BattleData;
            info.m_Buffers = PKBossAIMO.Instance.GetBuffPool();
            characters.Add(info);
        }

        if (PKBossAIMO.Instance != null)
        {
            // The last match wins.
            var lastTarget = GetBossInfoByBattleData(PKBossAIMO.Instance.m_BattleData);
            // Params are refreshed every frame, but UpdateStaticInfo only redraws them when the
            // target changes.
            lastTarget.m_BloodBarParams = PKBossAIMO.Instance.m_BloodBarParams;
            m_CurrentTarget = lastTarget;
        }
    }

    private PKBossInfo GetBossInfoByBattleData(BattleData data)
    {
        PKBossInfo bossInfo = null;

        // No early exit, so with duplicate battle data the last entry is returned.
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].m_BattleData == data)
            {
                bossInfo = characters[i];
            }
        }

        return bossInfo;
    }


    public void AddCharacterData(BattleData battleData, BloodBarParams bloodParams)
    {
        var info = new PKBossInfo();
        info.m_BattleData = battleData;
        info.m_BloodBarParams = bloodParams;
        characters.Add(info);
    }

    protected void UpdateData(float cur, float max, int colorCount)
    {
        // Redraws only when current life changes; a change to max alone is not drawn.
        if (m_LastLife == cur)
        {
            return;
        }
        m_LastLife = cur;
        colorCount = Mathf.Max(colorCount, 1);
        var life = Mathf.Clamp(cur, 0, max);
        var per = max / colorCount;
        // With max 300 and 3 colours, each layer is 100. Life 250 gives colour 2 and fill 0.5.
        // Life 300 would floor to 3 but is capped at colour 2 with fill 1.
        var color = Mathf.Min(Mathf.FloorToInt(life / per), colorCount - 1);
        var value = life == max ? 1 : Mathf.Repeat(life, per) / per; // 整数点位置要显示为满血条
        if (m_SecondBloodBar != null)
        {
            if (color == 0)
            {
                // The bottom layer has nothing beneath it, so the second bar is hidden.
                m_SecondBloodBar.gameObject.SetActive(false);
            }
            else
            {
                m_SecondBloodBar.gameObject.SetActive(true);
                if (m_ColorList.Count > 0)
                {
                    // The second bar takes the next lower layer's colour, wrapping through the
                    // list by modulo.
                    m_SecondBloodBar.color = m_ColorList[(color - 1) % m_ColorList.Count];
                }
            }
        }
        if (m_ColorList.Count > 0)
        {
            m_Slider.foregroundWidget.color = m_ColorList[color % m_ColorList.Count];
        }
        if (m_Mul != null)
        {
            // Colour index 2 displays "x3", the number of layers left including the current one.
            m_Mul.text = "x" + (color + 1);
        }
        m_Slider.value = value;

    }

    protected void UpdateTransition(float cur, float max, int colorCount)
    {
        if (m_Transition == null) return;
        // Within 0.1 of the real life, the transition strip is hidden and stops moving.
        if (Mathf.Abs(m_CurrentTransitionValue - cur) < 0.1f)
        {
            if (m_Transition.gameObject.activeSelf)
            {
                m_Transition.gameObject.SetActive(false);
            }
            return;
        }
        else
        {
            if (!m_Transition.gameObject.activeSelf)
            {
                m_Transition.gameObject.SetActive(true);
            }
        }
        colorCount = Mathf.Max(colorCount, 1);
        var dir = (cur - m_CurrentTransitionValue) / max;
        // Each frame it moves a fraction of the gap (max cancels out): from 300 toward 250 at
        // speed 10 and 0.02 seconds per frame, the step is -10, giving 290.
        m_CurrentTransitionValue += dir * Time.deltaTime * m_TransitionSpeed * max;
        var value = m_CurrentTransitionValue / max;
        // Maps to the fill within one layer: 290 of 300 with 3 colours is 0.9667, which leaves 0.3
        // after the whole layers and scales to 0.9. That matches (290-200)/100.
        value = Mathf.Repeat(value, 1f / colorCount);
        value *= colorCount;
        value = Mathf.Clamp01(value);
        SetTransitionValue(value);
    }

    protected void UpdateStaticInfo(BloodBarParams bloodParams)
    {
        var bbp = bloodParams;
        if (m_Portrait != null)
        {
            // The portrait always comes from the player's PortraitTex, whatever the params say.
            m_Portrait.mainTexture = IxvaZo.Player.Ins.PortraitTex;
        }
        if (m_MobName != null)
        {
            // Clears the shared builder before each format.
            m_StrBuilder.Length = 0;
            // Level 0 shows the name alone. Otherwise the level goes to its own label when one
            // exists, or is combined with the name, so level 12 gives "Lv 12 " followed by the
            // name.
            if (bbp.Level != 0)
            {
                if (m_LevelName == null)
                {
                    m_StrBuilder.AppendFormat(m_NameFormat, bbp.Level, bbp.Name);
                    m_MobName.text = m_StrBuilder.ToString();
                }
                else
                {
                    m_StrBuilder.AppendFormat(m_LevelFormat, bbp.Level);

                    m_LevelName.text = m_StrBuilder.ToString();
                    m_MobName.text = bbp.Name;
                }
            }
            else
            {
                m_MobName.text = bbp.Name;
            }
        }
    }

    public void setBloodBarColor(Color color)
    {
        m_Slider.foregroundWidget.color = color;
    }

    protected virtual void UpdateBar(PKBossInfo target)
    {
        if (target != null)
        {
            if(!m_Container.activeSelf)
            {
                m_Container.SetActive(true);
            }
            if (m_LastTarget != target)
            {
                // On a target change, the transition starts at the new boss's current life, so
                // nothing trails over from the previous boss.
                m_CurrentTransitionValue = (float)target.m_BattleData.LifeCur;
                m_LastTarget = target;
                if (m_BuffList != null)
                {
                    m_BuffList.SetBuffPool(target.m_Buffers);
                }
                UpdateStaticInfo(target.m_BloodBarParams);
            }
            UpdateData((float)target.m_BattleData.LifeCur, (float)target.m_BattleData.LifeMax, (int)target.m_BloodBarParams.ColorCount);
            UpdateTransition((float)target.m_BattleData.LifeCur, (float)target.m_BattleData.LifeMax, (int)target.m_BloodBarParams.ColorCount);
        }
    }

    public void ResetBar()
    {
        m_LastTarget = null;
        m_CurrentTarget = null;
        m_LastLife = -1;
        m_Container.SetActive(false);
    }

    private void SetTransitionValue(float k)
    {
        // drawRegion is normalized (left, bottom, right, top); inverted bars draw from the far
        // end, so k 0.4 right-to-left gives (0.6, 0, 1, 1).
        if (isHorizontal)
        {
            m_Transition.drawRegion = isInverted ? new Vector4(1 - k, 0, 1, 1) : new Vector4(0, 0, k, 1);
        }
        else
        {
            m_Transition.drawRegion = isInverted ? new Vector4(0, 1 - k, 1, 1) : new Vector4(0, 0, 1, k);
        }
    }

    protected bool isHorizontal
    {
        get
        {
            return m_Slider.fillDirection == UIProgressBar.FillDirection.LeftToRight || m_Slider.fillDirection == UIProgressBar.FillDirection.RightToLeft;
        }
    }

    protected bool isInverted
    {
        get
        {
            return m_Slider.fillDirection == UIProgressBar.FillDirection.RightToLeft || m_Slider.fillDirection == UIProgressBar.FillDirection.TopToBottom;
        }
    }
}
