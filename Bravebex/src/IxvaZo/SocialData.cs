/*
 * Holds a social profile and creates a disk-cached RemoteTexture for its picture, keyed by URL and
 * timestamp.
 */
using UnityEngine;

namespace IxvaZo
{
    public class SocialData
    {
        public string OpenId;
        public string NickName;
        public string PictureURL;
        public string TimeStamp;

        public RemoteTexture remoteTex;

        /// <summary>
        /// Private, so outside code can build an instance only through the full constructor, which
        /// always creates the texture.
        /// </summary>
        private SocialData()
        { }

        public SocialData(string id, string name, string url, string timestamp)
        {
            OpenId = id;
            NickName = name;
            PictureURL = url;
            TimeStamp = timestamp;

            remoteTex = new RemoteTexture(url, timestamp, RemoteTexture.ECacheOption.Disk);
        }
    }
}
