/*
 * Contract for one chart series: identity and axis binding, line style, points and attached
 * constant lines, plus a test for a defined colour and a fold of the points into a time range.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Chart
{
    public interface ISeriesData
    {
        string SeriesId { set; get; }

        string Quantity { set; get; }

        string AxisId { set; get; }

        string AxisTitle { set; get; }

        Color LineColor { set; get; }
        double LineWidth { set; get; }

        int LineType { set; get; }

        object LinkedObject { set; get; }

        List<ISeriesDataPoint> Points { set; get; }

        List<IConstLine> ConstLines { set; get; }

        void addConstLine(IConstLine constLine, bool isCheckExisting = false);

        bool IsLineColorDefined();

        /// <summary>
        /// Implementations widen the range passed in place rather than returning a new one.
        /// </summary>
        void getMinMaxTime(ref DateTime minTime, ref DateTime maxTime);

        bool IsConstLineSeries { set; get; }

        bool IsShowMarkers { set; get; }
    }
}
