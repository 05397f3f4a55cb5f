/*
 * Loads the concept table from its text asset into Concepts.Ins. The static flag makes every later
 * Awake, on any instance, skip the load.
 */
using UnityEngine;
using IxvaZo;

public class ConceptsConf : MonoBehaviour
{
    public DynamicTextAsset m_ConceptsCsv;//data file

    private static bool Initialized = false;

    // Use this for initialization
    void Awake()
    {
        if (Initialized) return;

        Concepts.Ins.ReadDataFromFile(m_ConceptsCsv.text);
        Initialized = true;
    }
}
