/*
 * Declares the networking contracts: a callback for finished HTTP requests, packet encoder and
 * decoder hooks, connection states, handlers that receive packets and state changes, and an
 * operator that starts, runs, connects, sends and shuts down.
 */
using System;
using System.Text;
using System.Net.Sockets;


/// <summary>
/// GHVersionUpdate treats only the download-finished state as success.
/// </summary>
public delegate void HttpDoneCallback(byte[] data, Http.HttpState state);

public interface INetEncoder
{
    void Encoder(QsEvent pack, QsWriteBuffer buffer);
}

public interface INetDecoder
{
    void Decoder(QsCycleBuffer buffer);
}

public enum QsNetState
{
    Connecting,
    Reconnecting,
    Connected,
    TimeOut,
    PingPack,
    DisConnect
}

public interface INetHandle
{
    void HandleNetPack(BasePack pack);
    void HandleNetState(QsNetState state);
}

public interface INetOperator
{
    bool Startup(QsNetConfig config);
    void Running();
    void Shutdown();

    void RegisterHandle(INetHandle handle);
    void RemoveHandle(INetHandle handle);
    System.Type GetPackType(int packID);
    System.Type GetPackType(int module, int cmd);
    void ConnectHost(string host, int port);
    void NetState(QsNetState state);

    void RecvPack(QsEvent pack);
    void SendPack(QsEvent pack);

    long getDelayTime();
    bool IsEnabled();
}
