/*
 * Contract exposing the X and Y axis settings of a chart.
 */
namespace Chart
{
    public interface IChartSettings
    {
        IAxisSettings OXAxisSettings { set; get; }
        IAxisSettings OYAxisSettings { set; get; }
    }
}
