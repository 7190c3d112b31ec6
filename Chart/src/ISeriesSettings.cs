namespace Chart
{
    /// <summary>
    /// Settings of one series; no members yet.
    /// </summary>
    public interface ISeriesSettings
    {
    }
}
