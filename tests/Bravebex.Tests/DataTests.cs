using System.Collections.Generic;
using FendaTix;
using IxvaZo;
using Xunit;

public class DataTests : System.IDisposable
{
    // The model hub is the game's, shared with the host's tests: it is given back as it was found.
    readonly List<IBaseModel> m_Models = new List<IBaseModel>(ModelHub.Ins.GetAllModels());
    public void Dispose() { ModelHub.Ins.Reset(); foreach (var m in m_Models) ModelHub.Ins.AddModel(m); }

    // A knight's rows as the config tables hold them: two comment rows, then the data.
    const string KnightTable =
        "id,type,name,desc,sprite,small,frame,grade,single,tag,index,ingame,talent,lvmax,starmax,price,soft,stones,crit,rage,slotlv,slotstar,stone,lobbydam,lobbyscore\n" +
        "#\n" +
        "20001,Knight,Knight,d,s,s,f,1,1,t,0,1,td,2,1,100,-1,10,\"0.1,0.5\",\"1,1,1\",\"1,1,1,1\",\"1,1,1,1\",21001,0.1,0.1\n";
    const string LevelTable =
        "lv,dam,hp,score,,,,,,,,,,costid,cost\n#\n" +
        "1,100,500,5,,,,,,,,,,10001,300\n" +
        "2,120,600,6\n";
    const string StarTable =
        "star,desc,cost,dam,s0,s1,s2,s3,s4,trigger,mods,sp0,de0,sp1,de1\n#\n" +
        "1,one,10,0,\"1,1,1,1,1,1,1,1\",\"1,1,1,1,1,1,1,1\",\"1,1,1,1,1,1,1,1\",\"1,1,1,1,1,1,1,1\",\"1,1,1,1,1,1,1,1\",None,$,a,b,c,d\n";

    class ServerAcceptedUpgrade : KnightData.UpgradeOp
    {
        public ServerAcceptedUpgrade(KnightData k) : base(k, KnightLevelType.Normal) { }
        public void Accept() { OnSuccess(); }
    }

    [Fact]
    public void KnightLevelUpPaysTheTableCostAndRefusesWhenCoinsAreShort()
    {
        ModelHub.Ins.Reset();
        var coin = new MediumModel();
        coin.Parse(BaseModel.EBaseProperty.ProtoID, "10001");
        coin.Parse(BaseModel.EBaseProperty.DataType, "Currency");
        coin.Parse(BaseModel.EBaseProperty.SingleTon, "1");
        coin.NumberMax = 100000;
        ModelHub.Ins.AddModel(coin);
        ModelHub.Ins.AddModel(KnightModel.LoadFromCsv(KnightTable, new List<string> { LevelTable }, new List<string> { StarTable })[0]);
        Player.Ins.Asset.Init();
        KnightData knight = Player.Ins.Asset.GetObject<KnightData>(20001);
        Assert.Equal(10001, knight.LevelUpCostId);
        Assert.Equal(300, knight.LevelUpCostCnt);

        Player.Ins.Asset.Add(10001, 299);
        QsError refused = knight.TryUpgrade(KnightLevelType.Normal);
        Assert.Equal(eError.ErrNotEnough, refused.eCode);
        Assert.Equal(10001, refused.iCode);

        Player.Ins.Asset.Add(10001, 51);
        Assert.True(knight.TryUpgrade(KnightLevelType.Normal).IsAllRight);
        new ServerAcceptedUpgrade(knight).Accept();
        Assert.Equal(1, knight.Level);
        Assert.Equal(50, Player.Ins.Asset.Count(10001));
        Assert.Equal(eError.ErrFullLevelLim, knight.TryUpgrade(KnightLevelType.Normal).eCode);
    }
}
