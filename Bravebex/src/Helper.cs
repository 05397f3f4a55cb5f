/// <summary>
/// Helpers shared across the game. Partial: other parts of it sit beside their own callers.
/// </summary>
public static partial class Helper
{
    public static class Debugger
    {
        /// <summary>
        /// Trace channels of ATrace.
        /// </summary>
        public enum TRACE_TYPE
        {
            Host
        }
    }
}
