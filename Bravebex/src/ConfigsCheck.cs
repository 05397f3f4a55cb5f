/*
 * Parses a text asset of space-separated key and value lines into the static CheckSums dictionary
 * the first time any instance wakes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FendaTix;
using IxvaZo;

public class ConfigsCheck : MonoBehaviour
{
    public DynamicTextAsset m_File;//data file

    public static Dictionary<string, string> CheckSums = new Dictionary<string, string>();

    private static bool Initialized = false;

    // Use this for initialization
    void Awake()
    {
        if (Initialized) return;
        Initialized = true;

        var lines = m_File.text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        string[] unit = null;
        char[] seperator = new char[] { ' ' };

        foreach (var line in lines)
        {
            // Blank lines are already dropped. The first token is the key and the second the
            // value, so "items 42" gives CheckSums["items"] = "42". A repeated key makes Add
            // throw.
            unit = line.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
            CheckSums.Add(unit[0], unit[1]);
        }
    }

}
