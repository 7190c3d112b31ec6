using System;
using System.Collections.Generic;
using Nevron.Chart;
using Nevron.GraphicsCore;
using Nevron.Chart.Wpf;
using Color = System.Drawing.Color;

namespace Chart
{
    public partial class CChart
    {
        /// <summary>
        /// The control is kept only when it is a Nevron chart control; with any other object every
        /// drawing call returns at once.
        /// </summary>
        public CChart(object control)
        {
            _chartControl = control as NChartControl;
            _seriesTable = new Dictionary<string, NSeries>();
            _axisTable = new Dictionary<string, NAxis>();
            _axisPool = new List<NAxis>();
        }

        /// <summary>
        /// The OX settings go to the primary X axis and the OY settings to the primary Y axis.
        /// </summary>
        public void setChartSettings(IChartSettings settings)
        {
            if (_chartControl == null || settings == null)
            {
                return;
            }
            NChart chart = _chartControl.Charts[0];
            setAxisSettings(chart.Axis(StandardAxis.PrimaryX), settings.OXAxisSettings);
            setAxisSettings(chart.Axis(StandardAxis.PrimaryY), settings.OYAxisSettings);
        }

        /// <summary>
        /// The axis keeps a fixed range only when auto scale is off and both limits are given;
        /// otherwise it scales to its data.
        /// </summary>
        private void setAxisSettings(NAxis axis, IAxisSettings settings)
        {
            if (axis == null || settings == null)
            {
                return;
            }
            axis.Title = settings.Title;
            double min;
            double max;
            if (!settings.IsAutoScale && toAxisValue(settings.MinValue, out min) && toAxisValue(settings.MaxValue, out max))
            {
                axis.Range = new NRange1DD(min, max);
            }
            else
            {
                axis.Range = null;
            }
        }

        /// <summary>
        /// A time becomes its OLE date, as the X value of a timed point does; DateTime.MinValue,
        /// DateTime.MaxValue and null are no limit. Other values are numbers.
        /// </summary>
        private static bool toAxisValue(object value, out double result)
        {
            result = 0;
            if (value == null)
            {
                return false;
            }
            if (value is DateTime)
            {
                DateTime time = (DateTime)value;
                if (time == DateTime.MinValue || time == DateTime.MaxValue)
                {
                    return false;
                }
                result = time.ToOADate();
                return true;
            }
            result = Convert.ToDouble(value);
            return true;
        }

        /// <summary>
        /// The series with the same id is filled again. A point's X value is its measure time when
        /// one is set, else its X. The series goes on the Y axis of its AxisId, or of its quantity
        /// when it has no AxisId, so a series and its const lines share one axis. Const line
        /// series are tagged, so that getSeries keeps them after the data series.
        /// </summary>
        public void setSeriesData(ISeriesData seriesData)
        {
            if (_chartControl == null || seriesData == null)
            {
                return;
            }
            NLineSeries series = (NLineSeries)getSeries(seriesData.SeriesId);
            series.Name = seriesData.SeriesId;
            series.Tag = seriesData.IsConstLineSeries ? "ConstLine" : null;
            series.BorderStyle.Width = new NLength((float)seriesData.LineWidth, NGraphicsUnit.Pixel);
            series.BorderStyle.Pattern = intToPattern(seriesData.LineType);
            if (seriesData.IsLineColorDefined())
            {
                series.BorderStyle.Color = Color.FromArgb(seriesData.LineColor.A, seriesData.LineColor.R, seriesData.LineColor.G, seriesData.LineColor.B);
            }
            series.MarkerStyle.Visible = seriesData.IsShowMarkers;
            series.Values.Clear();
            series.XValues.Clear();
            if (seriesData.Points != null)
            {
                foreach (ISeriesDataPoint point in seriesData.Points)
                {
                    series.XValues.Add(point.MeasureTime != DateTime.MinValue ? point.MeasureTime.ToOADate() : point.X);
                    series.Values.Add(point.Y);
                }
            }

            string axisId = string.IsNullOrEmpty(seriesData.AxisId) ? seriesData.Quantity : seriesData.AxisId;
            NAxis axis = getAxis(axisId);
            if (axis != null && axis != _chartControl.Charts[0].Axis(StandardAxis.PrimaryX))
            {
                // A pooled axis was hidden by removeAllAxis and is shown again here.
                axis.Visible = true;
                if (!string.IsNullOrEmpty(seriesData.AxisTitle))
                {
                    axis.Title = seriesData.AxisTitle;
                }
                series.VerticalAxis = axis;
            }

            if (seriesData.ConstLines != null)
            {
                foreach (IConstLine constLine in seriesData.ConstLines)
                {
                    addConstLine(constLine);
                }
            }
        }
    }
}
