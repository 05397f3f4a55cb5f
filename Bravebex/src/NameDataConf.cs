/*
 * Builds random three-part names from a text asset. The text is split on line breaks and tabs, the
 * first four tokens are skipped, and the rest are read as rows of three parts. RandomName picks
 * each part from its own random row.
 */
using System;
using System.Text;
using UnityEngine;
using IxvaZo;
using FendaTix;
using StringBuilder = System.Text.StringBuilder;

public class NameDataConf : MonoBehaviour
{
    public DynamicTextAsset m_NameTextAsset;
    static bool Initialized = false;
    private string[] m_NameText;
    private int m_Length;
    public static NameDataConf Ins = null;

    /// <summary>
    /// Ins is reassigned on every Awake, and each instance loads the name table once.
    /// </summary>
    void Awake()
    {
        Ins = this;
        InitNameAsset();
    }

    public void InitNameAsset()
    {
        // The guard needs both the static flag and this instance's array, so a new instance whose
        // array is still null loads the text again.
        if (Initialized && m_NameText != null)
        {
            return;
        }
        Initialized = true;
        m_NameText = m_NameTextAsset.text.Split(new string[] { "\r\n", "\n", "\t" }, StringSplitOptions.RemoveEmptyEntries);
        // Row count of part triples after the four leading tokens: 13 tokens give (13-4)/3 = 3
        // rows.
        m_Length = ((m_NameText.Length - 4) / 3);
    }

    public string RandomName()
    {
        if (m_Length == 0)
        {
            return String.Empty;
        }
        // Each part uses an independent row: with 3 rows, i is 4, 7 or 10, j is 5, 8 or 11, and k
        // is 6, 9 or 12; Range with ints excludes m_Length.
        var i = UnityEngine.Random.Range(0, m_Length) * 3 + 4;
        var j = UnityEngine.Random.Range(0, m_Length) * 3 + 5;
        var k = UnityEngine.Random.Range(0, m_Length) * 3 + 6;
        var sb = new StringBuilder();
        sb.Append(m_NameText[i]);
        sb.Append(m_NameText[j]);
        sb.Append(m_NameText[k]);
        return sb.ToString();
    }
}
