/*
 * Serializable mapping from a folder key to the names of the files that folder holds.
 */
using UnityEngine;
using System;
/// <summary>
/// 文件夹
/// </summary>
[Serializable]
public class FolderElement
{
    public string key;
    public string[] content;

    public FolderElement(string key, string[] content)
    {
        this.key = key;
        this.content = content;
    }

    public bool Contains(string file)
    {
        // A null content array counts as empty, so Contains returns false; matching uses exact,
        // case-sensitive string equality.
        for (int i = 0; content != null && i < content.Length; i++)
        {
            if(content[i] == file)
            {
                return true;
            }
        }
        return false;
    }

}
