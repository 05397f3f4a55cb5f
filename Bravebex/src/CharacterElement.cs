/*
 * Serializable record pairing a character name with its asset bundle name and material name;
 * ToString reports only the name and the bundle name.
 */
using UnityEngine;
using System;
/// <summary>
/// 角色
/// </summary>
[Serializable]
public class CharacterElement
{
    public string name;
    public string bundleName;
    public string matName;

    Boolean mainLoaded = false;
    int relayCount = 0;
    UnityEngine.Object mainAsset, mat;
    string[] deps;

    WWW www;
    public override string ToString()
    {
        return "CharacterElement name = " + name + "\nbundleName = " + bundleName;
    }
}
