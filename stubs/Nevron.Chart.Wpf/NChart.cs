// Stand-in for the Nevron Chart object model (vendor library, not served by NuGet here).
// Written from the calls made by Chart.CChart only. These classes hold the chart's data (charts,
// axes, series, legend settings) and do not derive from WPF types; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using Nevron.GraphicsCore;

namespace Nevron.Chart
{
    public enum StandardAxis { PrimaryY = 0, PrimaryX = 1 }
    public enum AxisOrientation { Y }
    public enum AxisDockZone { Left }
    public enum LinePattern { Solid, Dash, DashDot, DashDotDot, Dot }
    /// <summary>
    /// How legend items are laid out when no row or column count is fixed.
    /// </summary>
    public enum LegendExpandMode { ColsOnly = 0, RowsOnly = 1 }
    /// <summary>
    /// Where a predefined style puts the legend.
    /// </summary>
    public enum PredefinedLegendStyle { None = 0, Right = 1 }

    /// <summary>
    /// Everything a chart control shows: its charts and its legends.
    /// </summary>
    public class NDocument
    {
        public List<NChart> Charts { get; } = new List<NChart> { new NChart() };
        public List<NLegend> Legends { get; } = new List<NLegend> { new NLegend() };
    }

    /// <summary>
    /// One chart panel: its axes (the two standard ones first) and its series.
    /// </summary>
    public class NChart
    {
        public NChart()
        {
            Axes.Add(new NAxis((int)StandardAxis.PrimaryY, false));
            Axes.Add(new NAxis((int)StandardAxis.PrimaryX, false));
        }

        public NSizeL Size { get; set; }
        public NMarginsL Margins { get; set; }
        public List<NSeries> Series { get; } = new List<NSeries>();
        public NAxisCollection Axes { get; } = new NAxisCollection();

        public NAxis Axis(StandardAxis axis)
        {
            return Axes.Find(x => x.Id == (int)axis);
        }
    }

    public class NAxisCollection : List<NAxis>
    {
        /// <summary>
        /// Adds a new visible custom axis with the next free id.
        /// </summary>
        public NAxis AddCustomAxis(AxisOrientation orientation, AxisDockZone dockZone)
        {
            int id = 0;
            foreach (NAxis axis in this)
                id = Math.Max(id, axis.Id + 1);
            NAxis result = new NAxis(id, true);
            result.Anchor = new NDockAxisAnchor(dockZone, false);
            Add(result);
            return result;
        }
    }

    public class NAxis
    {
        private readonly bool _isCustom;

        public NAxis(int id, bool isCustom)
        {
            Id = id;
            _isCustom = isCustom;
            Visible = true;
        }

        public int Id { get; }
        public bool Visible { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The range shown; null when the axis scales to its data.
        /// </summary>
        public NRange1DD Range { get; set; }
        public NDockAxisAnchor Anchor { get; set; }
        public NConstLineCollection ConstLines { get; } = new NConstLineCollection();

        public bool IsCustomAxis()
        {
            return _isCustom;
        }
    }

    public class NRange1DD
    {
        public NRange1DD(double begin, double end)
        {
        }
    }

    public class NDockAxisAnchor
    {
        public NDockAxisAnchor(AxisDockZone dockZone, bool isBeforeOtherAxes)
        {
        }
    }

    public class NConstLineCollection : List<object>
    {
        public void RemoveAllChildren()
        {
            Clear();
        }
    }

    public class NSeries
    {
        public object Tag { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The vertical axis the values are measured on; null for the primary Y axis.
        /// </summary>
        public NAxis VerticalAxis { get; set; }
    }

    public class NLineSeries : NSeries
    {
        public NStrokeStyle BorderStyle { get; } = new NStrokeStyle();
        public NVisibleStyle DataLabelStyle { get; } = new NVisibleStyle();
        public NVisibleStyle MarkerStyle { get; } = new NVisibleStyle();
        public bool UseXValues { get; set; }
        public List<double> Values { get; } = new List<double>();
        public List<double> XValues { get; } = new List<double>();
    }

    public class NVisibleStyle
    {
        public bool Visible { get; set; } = true;
    }

    public class NStrokeStyle
    {
        public NLength Width { get; set; } = new NLength(1, NGraphicsUnit.Pixel);
        public Color Color { get; set; } = Color.Black;
        public LinePattern Pattern { get; set; }
    }

    public class NLegend
    {
        public NStrokeStyle VerticalBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle HorizontalBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterLeftBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterTopBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterRightBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterBottomBorderStyle { get; } = new NStrokeStyle();
        public NPointL Location { get; set; }
        public ContentAlignment ContentAlignment { get; set; }
        public NLegendData Data { get; } = new NLegendData();
        public NSizeL Size { get; set; }
        public bool UseAutomaticSize { get; set; } = true;

        public void SetPredefinedLegendStyle(PredefinedLegendStyle style)
        {
        }
    }

    /// <summary>
    /// Layout of the legend items; 0 rows or columns means as many as needed.
    /// </summary>
    public class NLegendData
    {
        public LegendExpandMode ExpandMode { get; set; }
        public int RowCount { get; set; }
        public int ColCount { get; set; }
    }
}
