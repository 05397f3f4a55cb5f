// Stand-in for the TinyJSON plug-in (TinyJSON.JSON, TinyJSON.Variant), written from the game's calls;
// the parsing is handed on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace TinyJSON
{
    public static class JSON
    {
        /// <summary>Parses JSON text into a Variant; malformed text throws.</summary>
        public static Variant Load(string json)
        {
            return new Variant(JToken.Parse(json));
        }
    }

    /// <summary>A parsed JSON value that can be turned into an object of the caller's type.</summary>
    public class Variant
    {
        readonly JToken token;

        internal Variant(JToken token)
        {
            this.token = token;
        }

        /// <summary>Fills a new T from the value, matching fields by name.</summary>
        public T Make<T>()
        {
            return token.ToObject<T>();
        }
    }
}
