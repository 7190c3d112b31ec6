/*
 * Contract for one series point: numeric X and Y, a measurement time, a mark flag and a label
 * format.
 */
using System;

namespace Chart
{
    public interface ISeriesDataPoint
    {
        bool IsMarked { set; get; }

        string LabelFormat { set; get; }

        double X
        {
            set;
            get;
        }

        double Y
        {
            set;
            get;
        }

        DateTime MeasureTime
        {
            set;
            get;
        }
    }
}
