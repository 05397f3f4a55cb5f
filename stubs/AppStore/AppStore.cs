// Stand-in of the iOS in-app purchase component (App Store). It buys nothing: no purchase is ever
// answered as paid. The game only adds it and reads the PlayerPrefs prefix of its pending receipts.
using UnityEngine;

public class AppStore : MonoBehaviour
{
    public const string PayFileName = "AppStorePay_";
}
