using System.Globalization;

public static class Utility
{
    /// <summary>
    /// 字符串转浮点，无法解析时为 0
    /// </summary>
    public static float StringToFloat(string s)
    {
        float value;
        // Invariant culture makes "1.5" parse the same on every device locale. Null or unparsable
        // text gives 0.
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }
}
