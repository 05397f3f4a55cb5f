// Stand-in of the Unity engine: Social and the UnityEngine.SocialPlatforms interfaces; the local user is a guest that never signs in.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile { }

    internal class LocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return "0"; } }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser s_User = new LocalUser();
        public static ILocalUser localUser { get { return s_User; } }
    }
}
