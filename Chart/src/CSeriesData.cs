/*
 * Carries one chart series: id, quantity, axis id and title, line style, points, attached constant
 * lines and an opaque linked object. Line colour uses transparent white as an "unset" marker,
 * which IsLineColorDefined tests. getMinMaxTime folds this series' point times into a time range
 * the caller carries across calls, and addConstLine creates the constant-line list on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Chart
{
    public class CSeriesData : ISeriesData
    {
        private string _seriesId = string.Empty;
        private string _quantity = string.Empty;
        private string _axisId = string.Empty;
        private string _axisTitle = string.Empty;

        /// <summary>
        /// Transparent white is the "no colour chosen" marker, so a caller who assigns exactly this
        /// value is treated as having set none.
        /// </summary>
        private Color _lineColor = Color.FromArgb(0, 255, 255, 255);
        private double _lineWidth = 1;
        private bool _isShowMarkers = true;

        /// <summary>
        /// Null until assigned; getMinMaxTime treats null as having no points.
        /// </summary>
        private List<ISeriesDataPoint> _points;
        /// <summary>
        /// Created lazily by addConstLine; the getter returns null until then.
        /// </summary>
        private List<IConstLine> _constLines;
        /// <summary>
        /// 0 matches Solid, the first entry of the table in CChart.intToPattern.
        /// </summary>
        private int _lineType = 0;
        private object _linkedObject;

        #region ISeriesData Members

        public string SeriesId
        {
            get
            {
                return _seriesId;
            }
            set
            {
                _seriesId = value;
            }
        }

        public string Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }

        public string AxisId
        {
            get
            {
                return _axisId;
            }
            set
            {
                _axisId = value;
            }
        }

        public string AxisTitle
        {
            get
            {
                return _axisTitle;
            }
            set
            {
                _axisTitle = value;
            }
        }

        public List<ISeriesDataPoint> Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }

        public List<IConstLine> ConstLines
        {
            get
            {
                return _constLines;
            }
            set
            {
                _constLines = value;
            }
        }

        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
            }
        }

        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
            }
        }

        public int LineType
        {
            get
            {
                return _lineType;
            }
            set
            {
                _lineType = value;
            }
        }

        public object LinkedObject
        {
            get
            {
                return _linkedObject;
            }
            set
            {
                _linkedObject = value;
            }
        }

        public bool IsConstLineSeries
        {
            get;
            set;
        }

        public bool IsShowMarkers
        {
            get
            {
                return _isShowMarkers;
            }
            set
            {
                _isShowMarkers = value;
            }
        }
        #endregion


        public void addConstLine(IConstLine constLine, bool isCheckExisting = false)
        {
            if (constLine == null)
            {
                return;
            }
            if (_constLines == null)
            {
                _constLines = new List<IConstLine>();
            }
            // With checking on, a line is dropped when one for the same axis id is already stored,
            // which keeps at most one line per axis among lines added this way.
            if (isCheckExisting)
            {
                if (_constLines.Any(x => x.AxisId == constLine.AxisId))
                {
                    return;
                }
            }
            _constLines.Add(constLine);
        }

        public bool IsLineColorDefined()
        {
            // All four channels must match the default for the colour to count as undefined;
            // opaque white or transparent black both count as defined.
            if (_lineColor.A == 0
                 && _lineColor.R == 255
                 && _lineColor.G == 255
                 && _lineColor.B == 255)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Widens minTime and maxTime in place over this series' point times, so the caller seeds
        /// them once and can pass them on to the next series. MinValue in minTime and MaxValue in
        /// maxTime mean "not set" and are replaced by the first point.
        /// </summary>
        public void getMinMaxTime(ref DateTime minTime, ref DateTime maxTime)
        {
            if (_points == null)
            {
                return;
            }
            for (int i = 0; i < _points.Count; i++)
            {
                ISeriesDataPoint point = _points[i];
                // Trace: with seeds MinValue and MaxValue and points at t2 then t1, where t1 is
                // earlier, the first point sets both to t2, the second lowers minTime to t1, and
                // maxTime stays t2.
                if (maxTime == DateTime.MaxValue || point.MeasureTime>maxTime)
                {
                    maxTime = point.MeasureTime;
                }
                if (minTime == DateTime.MinValue || point.MeasureTime<minTime)
                {
                    minTime = point.MeasureTime;
                }
            }
        }
    }
}
