/*
 * ScriptableObject list of LuaRootElement records, read and updated by key through linear scans.
 * Get returns a value and Set updates an existing record, while Add appends without checking for
 * duplicates, so an update-or-insert means calling Set first and Add only when it returns false.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// root.lua版本文件
/// </summary>
public class LuaRootElementHolder : ScriptableObject
{
    public List<LuaRootElement> content;
    public LuaRootElementHolder(List<LuaRootElement> content)
    {
        this.content = content;
    }

    public LuaRootElementHolder Set(List<LuaRootElement> content)
    {
        this.content = content;
        return this;
    }

    /// <summary>
    /// Returns the value of the first matching record, or null when the key is absent or content is
    /// null.
    /// </summary>
    public String Get(String key)
    {
        for (int i = 0; content != null && i < content.Count; i++)
        {
            if (content[i].key == key)
            {
                return content[i].value;
            }
        }
        return null;
    }

    /// <summary>
    /// Updates only the first match and returns false when the key is missing, leaving the list
    /// unchanged.
    /// </summary>
    public Boolean Set(String key, String value, UInt32 crc, Int64 size)
    {
        for (int i = 0; content != null && i < content.Count; i++)
        {
            if (content[i].key == key)
            {
                content[i].value = value;
                content[i].crc = crc + "";
                content[i].size = size + "";
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Appends even if the key already exists, and Get and Set would then see only the earlier
    /// record; returns value to the caller.
    /// </summary>
    public String Add(String key, String value, UInt32 crc, Int64 size)
    {
        content.Add(new LuaRootElement(key, value, crc, size));
        return value;
    }

}
