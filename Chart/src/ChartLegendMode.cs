namespace Chart
{
    /// <summary>
    /// Row or column count of the legend data; 0 lets the legend take as many as it needs.
    /// </summary>
    public enum ChartLegendMode
    {
        LEGEND_DATA_AUTO = 0
    }
}
