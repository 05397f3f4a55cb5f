// The update launcher's scene: the object "logic" that its code finds by name, holding the launcher
// with its labels and bar; and a texture that the asset loader fills, on a tap, from what the launcher stored.
using UnityEngine;
using static Program;

static partial class Scenes
{
    public static void Launcher()
    {
        C<GHVersionUpdate>("logic");
        C<GHVersionUpdateCtrl>("logic", "lb_tip", Lbl("logic/Tip"), "lb_process", Lbl("logic/Process"), "pb_process", C<UIProgressBar>("logic/Bar"));
        Btn("ShowLogo", C<Assets.UITextureLoader>("Assets"), "LoadAsync", "logo", C<UITexture>("Logo"), 0);
    }
}
