/// <summary>
/// Shared settings of the CSV config loaders.
/// </summary>
public static class DataLoadHub
{
    /// <summary>
    /// Rows of comment at the head and at the tail of every CSV table.
    /// </summary>
    public const int NUM_CSV_COMMENTS = 2;
}
