/*
 * Models an image loaded from a URL, together with its optional cache. RemoteTexture tracks the
 * load state and hands out a placeholder portrait until a texture has loaded; the constructor that
 * takes a texture wraps it as already loaded. RemoteTextureCache tries to fill an uninitialized
 * RemoteTexture from a static in-memory dictionary or from PlayerPrefs, depending on its cache
 * option, and after a download it stores the texture back the same way. Disk entries are JSON
 * holding the PNG bytes in Base64, reused only when their time stamp equals the texture's.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class RemoteTexture
{
    private Texture2D _Tex;

    public RemoteTexture( string url, string timeStamp, ECacheOption cacheOption )
    {
        Url = url;
        TimeStamp = timeStamp;
        CacheOption = cacheOption;
        _Tex = null;
        State = EState.Uninitialized;
        // -1 marks a texture that has never finished a load.
        LastLoadTime = -1;
    }

    public RemoteTexture( Texture2D tex )
    {
        Url = string.Empty;
        TimeStamp = string.Empty;
        CacheOption = ECacheOption.None;
        _Tex = tex;
        State = EState.Loaded;
        // A wrapped texture gets int.MaxValue as its load time instead of a server time stamp.
        LastLoadTime = int.MaxValue;
    }

    public EState State { get; private set; }
    public ECacheOption CacheOption { get; private set; }

    public string Url { get; private set; }
    public string TimeStamp { get; private set; }
    public int LastLoadTime { get; private set; }

    /// <summary>
    /// Every state but Loaded returns the placeholder portrait when UIDisplayData.Ins exists, and
    /// null otherwise; Loaded returns the stored texture.
    /// </summary>
    public Texture2D Tex
    {
        get
        {
            switch ( State )
            {
                case EState.Uninitialized:
                    if ( UIDisplayData.Ins != null )
                    {
                        return UIDisplayData.Ins.m_UnknownPortrait;
                    }
                    break;
                case EState.Loading:
                    if ( UIDisplayData.Ins != null )
                    {
                        return UIDisplayData.Ins.m_UnknownPortrait;
                    }
                    break;
                case EState.Loaded:
                    return _Tex;
                case EState.LoadFailed:
                    if ( UIDisplayData.Ins != null )
                    {
                        return UIDisplayData.Ins.m_UnknownPortrait;
                    }
                    break;
            }

            return null;
        }
    }

    public void OnLoadTextureStart()
    {
        State = EState.Loading;
    }

    /// <summary>
    /// A null texture marks the load as failed; both outcomes record the server time stamp.
    /// </summary>
    public void OnLoadTextureDone( Texture2D data )
    {
        if ( data != null )
        {
            _Tex = data;
            State = EState.Loaded;
            LastLoadTime = QsTimeUtil.ServerTimeStamp;
        }
        else
        {
            _Tex = null;
            State = EState.LoadFailed;
            LastLoadTime = QsTimeUtil.ServerTimeStamp;
        }
    }

    public enum EState
    {
        Uninitialized,
        Loading,
        Loaded,
        LoadFailed,
    }

    public enum ECacheOption
    {
        None,
        Memory,
        Disk,
    }
}

public sealed class RemoteTextureCache
{
    /// <summary>
    /// JSON form kept in PlayerPrefs under the texture's URL.
    /// </summary>
    class SerializableRemoteTexture
    {
        // 辅助数据
        public string   TimeStamp;

        // 缓存的数据
        public int      Width;
        public int      Height;
        public string   Data;

        public Texture2D GetTextureData()
        {
            // LoadImage replaces this size with the decoded image's own size.
            var tex = new Texture2D( Width, Height );
            var dataBytes = Convert.FromBase64String( Data );
            tex.LoadImage( dataBytes );
            return tex;
        }

        public void FromRemoteTexure( RemoteTexture rTex )
        {
            // A texture that is not loaded, or has no data, leaves every field at its default.
            if ( rTex.State != RemoteTexture.EState.Loaded ) return;
            if ( rTex.Tex == null ) return;

            TimeStamp = rTex.TimeStamp;
            Width = rTex.Tex.width;
            Height = rTex.Tex.height;
            var bytes = rTex.Tex.EncodeToPNG();
            Data = Convert.ToBase64String( bytes );
        }
    }

    /// <summary>
    /// Shared by every RemoteTexture for the whole run, keyed by URL; entries are never removed.
    /// </summary>
    static Dictionary<string, Texture2D> MemoryCache = new Dictionary<string, Texture2D>();

    public static void LoadTexture( RemoteTexture rTex )
    {
        // Only uninitialized textures are looked up, so a finished load or failure is never
        // overwritten; on a miss the state stays Uninitialized.
        if ( rTex.State != RemoteTexture.EState.Uninitialized )
            return;

        switch ( rTex.CacheOption )
        {
            case RemoteTexture.ECacheOption.None:

                break;
            case RemoteTexture.ECacheOption.Memory:

                LoadFromMemory( rTex );

                break;
            case RemoteTexture.ECacheOption.Disk:

                LoadFromPlayerPref( rTex );

                break;
        }
    }

    private static void LoadFromPlayerPref( RemoteTexture rTex )
    {
        // A hit needs the key, readable JSON and an equal time stamp; e.g. stored "A" against
        // requested "B" is a miss, leaving the texture to be downloaded.
        if ( PlayerPrefs.HasKey( rTex.Url ) )
        {
            var jsonData = PlayerPrefs.GetString( rTex.Url );
            SerializableRemoteTexture sTex = null;
            try
            {
                sTex = SimpleJson.SimpleJson.DeserializeObject( jsonData,
                    typeof( SerializableRemoteTexture ) ) as SerializableRemoteTexture;
            }
            catch
            {
                // Unreadable JSON counts as a miss.
                return;
            }

            if ( sTex != null && rTex.TimeStamp.Equals( sTex.TimeStamp ) )
            {
                rTex.OnLoadTextureDone( sTex.GetTextureData() );

                DebugLog( "Remote texture: cache hit in PlayerPref" );
            }
            else
            {
                DebugLog( "Remote texture: cache missed in PlayerPref" );
            }
        }
        else
        {
            DebugLog( "Remote texture: cache missed in PlayerPref" );
        }
    }

    private static void LoadFromMemory( RemoteTexture rTex )
    {
        if ( rTex == null || rTex.Url == null )
            return;

        Texture2D texObj = null;
        // Memory entries have no time-stamp check; any texture stored for the URL is reused.
        MemoryCache.TryGetValue( rTex.Url, out texObj );
        if ( texObj != null )
        {
            rTex.OnLoadTextureDone( texObj );

            DebugLog( "Remote texture: cache hit in memory" );
        }
        else
        {
            DebugLog( "Remote texture: cache missed in memory" );
        }
    }

    public static void SaveTexture( RemoteTexture rTex )
    {
        // Only loaded textures that hold data are stored.
        if ( rTex.State != RemoteTexture.EState.Loaded || rTex.Tex == null )
            return;

        switch ( rTex.CacheOption )
        {
            case RemoteTexture.ECacheOption.None:

                break;
            case RemoteTexture.ECacheOption.Memory:

                SaveToMemory( rTex );

                break;
            case RemoteTexture.ECacheOption.Disk:

                SaveToPlayerPref( rTex );

                break;
        }
    }

    private static void SaveToPlayerPref( RemoteTexture rTex )
    {
        var sTex = new SerializableRemoteTexture();
        sTex.FromRemoteTexure( rTex );
        var jsonData = SimpleJson.SimpleJson.SerializeObject( sTex );

        if ( jsonData != null )
        {
            // Overwrites any earlier entry for the same URL.
            PlayerPrefs.SetString( rTex.Url, jsonData );
        }
    }

    private static void SaveToMemory( RemoteTexture rTex )
    {
        MemoryCache[rTex.Url] = rTex.Tex;
    }

    private static void DebugLog( string str )
    {
    }
}
