/*
 * ScriptableObject wrapper around a string array, offering Set for chaining and Add for appending
 * one string.
 */
using UnityEngine;
/// <summary>
/// 方便使用list的类
/// </summary>
public class StringHolder : ScriptableObject
{
    public string[] content;
    public StringHolder(string[] content)
    {
        this.content = content;
    }

    public StringHolder Set(string[] content)
    {
        this.content = content;
        return this;
    }

    /// <summary>
    /// Each call copies into a new array one element longer, so n appends copy O(n²) elements; a
    /// null array becomes a one-element array.
    /// </summary>
    public void Add(string s)
    {
        if(content == null)
        {
            content = new string[] { s };
        }
        else
        {
            string[] temp = new string[content.Length + 1];
            for (int i = 0; i < content.Length; i++)
            {
                temp[i] = content[i];
            }
            temp[content.Length] = s;
            content = temp;
        }
    }
}
