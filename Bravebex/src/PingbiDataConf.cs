/*
 * Loads a forbidden word list from a text asset on the first Awake, splitting it on line breaks,
 * tabs and spaces. It publishes the list both to UIUtilities and to this instance, and
 * isContainsPingbici checks text against it.
 */
using System;
using UnityEngine;

public class PingbiDataConf :MonoBehaviour {

    public DynamicTextAsset m_PingbiTextAsset;

    public static PingbiDataConf Ins = null;
    private string[] m_PingbiText;
    static bool Initialized = false;

    void Awake()
    {
        // The flag is static, so later instances skip loading and Ins keeps pointing at the first
        // one.
        if (Initialized) return;
        Initialized = true;
        Ins = this;
        // RemoveEmptyEntries matters because an empty entry would be contained in every string and
        // flag all input.
        m_PingbiText = m_PingbiTextAsset.text.Split(new string[] { "\r\n", "\n", "\t", " " }, StringSplitOptions.RemoveEmptyEntries);
        UIUtilities.ForbiddenWords = m_PingbiTextAsset.text.Split(new string[] { "\r\n", "\n", "\t", " " }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// 判断是否含敏感词
    /// </summary>
    /// <param name="words">进行判断的字符串</param>
    /// <returns></returns>
    public bool isContainsPingbici(string words)
    {
        if (words == null || words.Trim().Equals(string.Empty))
        {
            return false;
        }
        else
        {
            words = words.Trim();
        }
        for (int i = 0; i < m_PingbiText.Length; i++)
        {
            // Ordinal, case-sensitive substring match; for example, "abcd" is flagged by the entry
            // "bc".
            if (words.Contains(m_PingbiText[i]))
            {
                return true;
            }
        }
        return false;
    }
}
