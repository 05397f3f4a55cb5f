// Stand-in for the missing main part of the SimpleJson library, whose interfaces and delegates the tree
// holds in part (Bravebex/src/SimpleJson): the SimpleJson.SimpleJson class, written from the game's
// calls, with the JSON work handed on to Newtonsoft.Json, and the SafeDictionary and CacheResolver
// types that the tree's MemberMapLoader delegate names.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SimpleJson
{
    public static class SimpleJson
    {
        /// <summary>JSON text of the object's public fields and properties.</summary>
        public static string SerializeObject(object json)
        {
            return JsonConvert.SerializeObject(json);
        }

        /// <summary>A new object of the given type filled from JSON text; malformed text throws.</summary>
        public static object DeserializeObject(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}

namespace SimpleJson.Reflection
{
    // Only named as types by the tree's MemberMapLoader delegate; nothing calls members on them.

    /// <summary>A dictionary of member maps by name.</summary>
    public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public class CacheResolver
    {
        /// <summary>One member of a type.</summary>
        public class MemberMap
        {
        }
    }
}
