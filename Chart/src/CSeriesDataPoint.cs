/*
 * Holds one chart point with numeric X and Y, an optional measurement time, a mark flag and a
 * label format. The two constructors fill either X or the time and leave the other at its default.
 */
using System;

namespace Chart
{
    public class CSeriesDataPoint : ISeriesDataPoint
    {
        protected double _x;
        protected double _y;
        protected bool _isMarked;
        /// <summary>
        /// Defaults to DateTime.MinValue, so a point built from X alone carries that value as its
        /// time.
        /// </summary>
        protected DateTime _measureTime = DateTime.MinValue;
        private string _labelFormat;
        public CSeriesDataPoint(double x, double y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// A time-based point leaves X at 0; only the time and Y are set.
        /// </summary>
        public CSeriesDataPoint(DateTime x, double y)
        {
            _measureTime = x;
            _y = y;
        }
        #region ISeriesDataPoint Members

        public string LabelFormat
        {
            get
            {
                return _labelFormat;
            }
            set
            {
                _labelFormat = value;
            }
        }
        public bool IsMarked
        {
            get
            {
                return _isMarked;
            }
            set
            {
                _isMarked = value;
            }
        }

        public double X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        public double Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        public DateTime MeasureTime
        {
            get
            {
                return _measureTime;
            }
            set
            {
                _measureTime = value;
            }
        }
        #endregion
    }
}
