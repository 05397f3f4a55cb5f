/// <summary>
/// Socket模式2 (ENetModel.eSockeNet2, the pressure test's clients): the same TCP transport as
/// QsSocketNet, one per simulated client.
/// </summary>
public class QsSocketNet2 : QsSocketNet
{
}
