/*
 * Serializable key/value record with a CRC and a size, which the constructor stores as decimal
 * strings, e.g. 42 becomes "42".
 */
using UnityEngine;
using System;
[Serializable]
public class LuaRootElement
{
    public string key;
    public string value;
    public string crc;
    public string size;

    public LuaRootElement(string k, string v, uint c, Int64 s)
    {
        key = k;
        value = v;
        crc = c + "";
        size =  s + "";
    }
}
