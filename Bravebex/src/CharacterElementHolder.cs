/*
 * ScriptableObject that stores a list of CharacterElement entries for the main character, enemies
 * and bosses. Set swaps in a new list by reference and returns the same holder so calls can chain.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// 角色列表，包括主角，敌兵，boss
/// </summary>
public class CharacterElementHolder : ScriptableObject
{
	public List<CharacterElement> content;
    public CharacterElementHolder(List<CharacterElement> content)
    {
        Debug.Log("----get content count = " + content.Count);
        this.content = content;
    }
    
    public CharacterElementHolder Set(List<CharacterElement> content)
    {
        this.content = content;
        return this;
    }

}
