/*
 * Tracks which sign-in platforms have a bound account, using one process-wide instance and at most
 * one dictionary entry per platform. Each binding property only tests whether its platform key is
 * present. Adding for a platform that already has an entry replaces it, removing an absent
 * platform does nothing, and Reset empties everything.
 */
using System.Collections.Generic;

namespace IxvaZo
{
    public class BindingData
    {

        private static readonly BindingData instance = new BindingData();
        private Dictionary<Platform, SDKBindingAccount> BindingAccountDic = new Dictionary<Platform, SDKBindingAccount>();

        public static BindingData Ins
        {
            get
            {
                return instance;
            }
        }


        public bool IsFacebookBinded
        {
            get
            {
                return BindingAccountDic.ContainsKey(Platform.FACEBOOK);
            }
        }

        public bool IsGameCenterBinded
        {
            get
            {
                return BindingAccountDic.ContainsKey(Platform.APPLE);
            }
        }

        public bool IsGoogleBinded
        {
            get
            {
                return BindingAccountDic.ContainsKey(Platform.GOOGLE);
            }
        }

        public bool IsGoogleOrGameCenterBinded
        {
            get
            {
                return IsGoogleBinded || IsGameCenterBinded;
            }
        }

        public bool IsBinded
        {
            get
            {
                // Only these three platforms count; an entry for any other Platform value leaves
                // this false.
                return IsFacebookBinded || IsGameCenterBinded || IsGoogleBinded;
            }
        }

        public void AddBindingAccount(Platform platform, string pUserId)
        {
            SDKBindingAccount binding = new SDKBindingAccount(platform, pUserId);
            // The indexer overwrites instead of throwing, so a repeated binding keeps the latest
            // user id.
            BindingAccountDic[platform] = binding;
        }

        public void RemoveBindingAccount(Platform platform)
        {
            BindingAccountDic.Remove(platform);
        }

        public void Reset()
        {
            BindingAccountDic.Clear();
        }

        /// <summary>
        /// Private, so callers can see bindings only through the platform checks above.
        /// </summary>
        private class SDKBindingAccount
        {
            public SDKBindingAccount(Platform platform, string pUserId)
            {
                this.platform = platform;
                this.pUserId = pUserId;
            }


            public string pUserId
            {
                get;
                set;
            }

            public Platform platform
            {
                get;
                set;
            }
        }
    }
}
