/// <summary>
/// Values kept across scenes.
/// </summary>
public class GlobalData
{
    /// <summary>
    /// How many top pages PageManager.Save leaves out of the saved page stack.
    /// </summary>
    public enum ESaveItem
    {
        CurrentProp = 1,    // the props page on top, so a battle returns to the page beneath it
    }
}
