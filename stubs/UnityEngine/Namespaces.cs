// Stand-in of the Unity engine: the namespaces UnityEngine.UI and UnityEngine.Sprites, which the game only imports.
namespace UnityEngine.UI
{
    internal static class Placeholder { }
}

namespace UnityEngine.Sprites
{
    internal static class Placeholder { }
}
