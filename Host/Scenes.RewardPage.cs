// The reward page that claims pop up (LotteryRewardPage, "any count" layout), and the actor
// display's background camera that it switches: UIActorCtrl stands disabled, with no actors.
using UnityEngine;
using static Program;

static partial class Scenes
{
    static void RewardPage()
    {
        const string R = Pg + "LotteryRewardPage/";
        C<UIActorCtrl>("UIActor", "m_BackgroundCamera", C<Camera>("UIActor/Background")).enabled = false;
        if (Obj("~/DrawItem").GetComponent<LotteryRewardItemCtrl>() == null)
            Fill(C<LotteryRewardItemCtrl>("~/DrawItem"));
        C<UIGrid>(R + "AnyAwardBlock/Grid");
        var page = Page<LotteryRewardPage>("LotteryRewardPage", "m_DrawItemCtrl", "~/DrawItem", "m_AnyAwardBlock", R + "AnyAwardBlock");
        Btn(R + "Back", page, "OnGoBack");
        Set(C<PageManager>(PM), "m_LotteryRewardPage", page);
    }
}
