#define SIMPLE_JSON_DYNAMIC
#define SIMPLE_JSON_OBJARRAYINTERNAL

namespace SimpleJson
{
    using System;
    using System.CodeDom.Compiler;
#if SIMPLE_JSON_DYNAMIC
    using System.Dynamic;
    using global::SimpleJson.Reflection;
#endif

    [GeneratedCode("simple-json", "1.0.0")]
    public interface
        IJsonSerializerStrategy
    {
        bool SerializeNonPrimitiveObject(object input, out object output);
        object DeserializeObject(object value, Type type);
    }
}
