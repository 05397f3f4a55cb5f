using IxvaZo;

/// <summary>
/// One gem slot of KnightInfoPage, drawn as an equipment slot (EquipItemCtrl): the set gem is
/// found by its proto id alone, and its level is shown as stored.
/// </summary>
public class GemItemCtrl : EquipItemCtrl
{
    protected override IGameProperty FindAttached(out int shownLevel)
    {
        GemData gem = Player.Ins.Asset.GetObject<GemData>(ProtoId);
        shownLevel = gem != null ? gem.Level : 0;
        return gem;
    }
}
