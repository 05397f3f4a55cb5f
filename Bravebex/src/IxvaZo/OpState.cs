/*
 * Operation states: unfired, transferring, and the outcomes success, fail and timeout.
 */
namespace IxvaZo
{
    public enum OpState
    {
        UnFired,
        Transfer,
        Success,
        Fail,
        Timeout
    }
}
