using IxvaZo;
using UnityEngine;
using Xunit;

// The network layer as the game joins it: NetManager's pack map, the coders that
// QsBaseNet.InitNetCoder picks, and QsNetOperation's timeout.
public class NetworkTests
{
    // An operation whose request the test can look at.
    class Register : Player.RegisterOp
    {
        public Register(string name) : base(name) { }
        public ReqPack Request() { return PrepareRequest(); }
    }

    // The game's socket transport, opened up to show the coders Init chose.
    class Coders : QsSocketNet
    {
        public INetEncoder Encoder { get { return jsonEncoder; } }
        public INetDecoder Decoder { get { return jsonDecoder; } }
    }

    class Handle : INetHandle
    {
        public BasePack Pack;
        public void HandleNetPack(BasePack pack) { Pack = pack; }
        public void HandleNetState(QsNetState state) { }
    }

    static NetManager StartedManager()
    {
        NetManager net = NetManager.Instance();
        net.Shutdown(); // a sign-in of the host's tests may have left the game connected
        net.Startup(new QsNetConfig(ENetModel.eSockeNet, 60));
        return net;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RequestComesBackThroughEncoderAndDecoder(bool compress)
    {
        NetManager net = StartedManager();
        QsNetConfig config = new QsNetConfig(ENetModel.eSockeNet, 60);
        config.serverType = EnmServerType.ST_CServer;
        config.isCompress = compress;
        config.limitSize = 0; // every body is over the limit, so each one is compressed
        Coders coders = new Coders();
        coders.Init(net, config);
        var req = (ReqLoginPack.ReqRegister)new Register("knight").Request();

        QsWriteBuffer sent = new QsWriteBuffer(64);
        coders.Encoder.Encoder(req, sent);
        byte[] bytes;
        sent.AccessBytes(out bytes);
        Assert.Equal(compress ? 1 : 0, bytes[4]); // the flag after the 4-byte length
        QsCycleBuffer received = QsCycleBuffer.Allocate(64);
        received.WriteBytes(bytes, bytes.Length);
        Handle handle = new Handle();
        net.RegisterHandle(handle);
        coders.Decoder.Decoder(received);
        net.Running();
        net.RemoveHandle(handle);

        var back = Assert.IsType<ReqLoginPack.ReqRegister>(handle.Pack);
        Assert.Equal(PackDefine.LOGIN_MODULE, back.GetModelType());
        Assert.Equal(PackDefine.REQ_REGISTER, back.GetPackCmd());
        Assert.Equal(req.packNo, back.packNo);
        Assert.Equal("knight", back.name);
        Assert.Equal(req.playerID, back.playerID);
        Assert.Equal(req.deviceID, back.deviceID);
        Assert.Equal(GameMeta.Version, back.version);
    }

    [Fact]
    public void OperationWithoutReplyTimesOut()
    {
        StartedManager();
        Register op = new Register("knight");
        op.Execute(); // nothing is connected, so no reply comes
        for (int frame = 0; frame < 12 && !op.IsDone(); frame++)
        {
            EngineHost.Step(1f); // one second a frame; the timeout is 10 s
            QsNetOpManager.Ins.Update();
        }

        Assert.Equal(OpState.Timeout, op.State);
        Assert.Equal(13, op.Result.eCode); // PageManager.HandlePageException offers Retry on 13
        Assert.True(op.Result.IsSystemError);
    }
}
