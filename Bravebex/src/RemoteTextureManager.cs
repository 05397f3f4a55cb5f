/*
 * Queues the RemoteTextures that the caches could not supply, and downloads them.
 * LoadRemoteTexture tries the cache first and adds misses to a static set. Each frame, Update
 * starts one download coroutine per queued texture and empties the set. A successful download is
 * stored back through RemoteTextureCache; a failed one marks the texture LoadFailed. On Start it
 * queues the player's own portrait and each social contact's.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class RemoteTextureManager : MonoBehaviour
{
    /// <summary>
    /// A set, so one texture object is queued once even when requested repeatedly.
    /// </summary>
    static HashSet<RemoteTexture> ToLoadList = new HashSet<RemoteTexture>();

    public static void LoadRemoteTexture( RemoteTexture rTex )
    {
        if ( ToLoadList.Contains( rTex ) )
            return;

        // Textures already loading, loaded or failed are not queued again, so a failed one stays
        // failed.
        if ( rTex.State == RemoteTexture.EState.Uninitialized )
        {
            RemoteTextureCache.LoadTexture( rTex );

            if ( rTex.State != RemoteTexture.EState.Loaded )
            {
                ToLoadList.Add( rTex );
            }
        }
    }

    void Start()
    {
        if ( IxvaZo.Player.Ins.OpenInfo != null )
            LoadRemoteTexture( IxvaZo.Player.Ins.OpenInfo.remoteTex );

        foreach ( var socialData in IxvaZo.Player.Ins.SocialContacts )
        {
            LoadRemoteTexture( socialData.remoteTex );
        }
    }

    void Update()
    {
        if ( ToLoadList.Count > 0 )
        {
            foreach ( var rTex in ToLoadList )
            {
                StartCoroutine( FetchTextureData( rTex ) );
            }

            // Cleared after the loop rather than inside it, since a set cannot change while it is
            // being iterated.
            ToLoadList.Clear();
        }
    }

    IEnumerator FetchTextureData( RemoteTexture rTex )
    {
        // Setting Loading before the request stops later LoadRemoteTexture calls from queuing it
        // again.
        rTex.OnLoadTextureStart();

        using ( var www = new WWW( rTex.Url ) )
        {
            yield return www;

            if ( string.IsNullOrEmpty( www.error ) )
            {
                rTex.OnLoadTextureDone( www.texture );

                RemoteTextureCache.SaveTexture( rTex );
            }
            else
            {
                rTex.OnLoadTextureDone( null );
            }
        }
    }
}
