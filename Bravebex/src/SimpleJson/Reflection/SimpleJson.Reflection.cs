namespace SimpleJson.Reflection
{
    using System;
    using System.CodeDom.Compiler;
    using System.Reflection.Emit;

    [GeneratedCode("simple-json", "1.0.0")]
    public delegate void SetHandler(object source, object value);

    [GeneratedCode("simple-json", "1.0.0")]
    public delegate object GetHandler(object source);

    [GeneratedCode("simple-json", "1.0.0")]
    public delegate void MemberMapLoader(Type type, SafeDictionary<string, CacheResolver.MemberMap> memberMaps);
}
