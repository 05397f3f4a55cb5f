/*
 * ScriptableObject holding a list of FolderElement entries, used as a lookup between folder keys
 * and file names. Refresh inserts or replaces a folder's file list, and GetFolderName finds which
 * folder lists a given file.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// 文件夹文件配置文件
/// </summary>
public class FolderElementHolder : ScriptableObject
{
    public List<FolderElement> content;
    public FolderElementHolder(List<FolderElement> content)
    {
        Debug.Log("----get folder element content count = " + content.Count);
        this.content = content;
    }

    public FolderElementHolder Set(List<FolderElement> content)
    {
        this.content = content;
        return this;
    }

    /// <summary>
    /// Replaces the file array of the first entry with this key, or appends a new entry when none
    /// matches; content must not be null.
    /// </summary>
    public void Refresh(string key, string[] val)
    {
        for (int i = 0; i < content.Count; i++)
        {
            if (content[i].key == key)
            {
                content[i].content = val;
                return;
            }
        }
        content.Add(new FolderElement(key, val));
    }
    
    /// <summary>
    /// Returns the key of the first folder containing the file, so when several list it, list order
    /// decides; returns null when none does.
    /// </summary>
    public string GetFolderName(string file)
    {
        for (int i = 0; i < content.Count; i++)
        {
            if (content[i].Contains(file))
            {
                return content[i].key;
            }
        }
        return null;
    }
}
