/*
 * Wraps a WPF chart control and drives only its first chart and first legend: the layout setters
 * size and place them, while series and axes are created lazily by string id. getSeries and
 * getAxis look ids up in dictionaries and build line series or Y axes on first use, so an id stays
 * bound to the same object until removeAllSeries or removeAllAxis clears the tables. Custom axes
 * hidden on reset go to a pool and are reused before new ones are added. Constant lines become
 * two-point series, gated per axis kind by the two enable flags, and series colours come from a
 * shared, lazily built palette.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Drawing;
using Nevron.Chart;
using Nevron.GraphicsCore;
using Nevron.Chart.Wpf;
using Color = System.Drawing.Color;

namespace Chart
{
    public partial class CChart
    {
        /// <summary>
        /// Most public setters return early when this is null; only Charts[0] and Legends[0] are
        /// ever touched.
        /// </summary>
        private Nevron.Chart.Wpf.NChartControl _chartControl;
        /// <summary>
        /// Maps caller series ids to line series; getSeries adds the entries and removeAllSeries
        /// drops them all together.
        /// </summary>
        private Dictionary<string, NSeries> _seriesTable;
        /// <summary>
        /// Maps Y-axis ids to axes; "OX" is never stored here because getAxis resolves it to the
        /// primary X axis first.
        /// </summary>
        private Dictionary<string, NAxis> _axisTable;
        /// <summary>
        /// Holds custom axes hidden by removeAllAxis for reuse; getAxis takes from the end, so the
        /// last axis pooled is reused first.
        /// </summary>
        private List<NAxis> _axisPool;
        /// <summary>
        /// Shared by all instances and built on the first getContrastColor call.
        /// </summary>
        private static List<Color> _contrastColors = null;
        /// <summary>
        /// Both flags start false, so addConstLine ignores every line until the matching flag is
        /// turned on.
        /// </summary>
        private bool _isEnableHorizontalConstLines = false;
        private bool _isEnableVerticalConstLines = false;
        public Nevron.Chart.Wpf.NChartControl getChartControl()
        {
            return _chartControl;
        }

        public void setLegendGridLineVisible(bool isVisible)
        {
            // A width of 1 pixel shows the lines and 0 hides them; the value goes to the outer
            // borders and to the horizontal and vertical separators.
            int size = isVisible == true ? 1 : 0;
            if (_chartControl == null)
            {
                return;
            }
            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                legend.VerticalBorderStyle.Width = new NLength(size, NGraphicsUnit.Pixel);
                legend.HorizontalBorderStyle.Width = new NLength(size, NGraphicsUnit.Pixel);

                legend.OuterLeftBorderStyle.Width = new NLength(size);
                legend.OuterTopBorderStyle.Width = new NLength(size);
                legend.OuterRightBorderStyle.Width = new NLength(size);
                legend.OuterBottomBorderStyle.Width = new NLength(size);

                legend.HorizontalBorderStyle.Width = new NLength(size);
                legend.VerticalBorderStyle.Width = new NLength(size);
            }
        }
        public void setLegendLocation(int x, int y, int conentAlignmentIndex)
        {
            if (_chartControl == null)
            {
                return;
            }
            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                // The integer is cast straight to System.Drawing.ContentAlignment, whose members
                // are bit flags, so callers pass the enum's numeric value and not its position: 1
                // gives TopLeft and 4 gives TopRight.
                ContentAlignment alignment = (ContentAlignment)(conentAlignmentIndex);
                // x and y are read as percentages of the parent's size, not as pixels.
                legend.Location = new NPointL(new NLength(x, NRelativeUnit.ParentPercentage),
                                                new NLength(y, NRelativeUnit.ParentPercentage));
                legend.ContentAlignment = alignment;
            }
        }
        public void setLegendDataMode(int rowCount, int colCount, int expandModeIndex, int predefinedStyleIndex)
        {
            if (_chartControl == null)
            {
                return;
            }
            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                // Both integers are cast without a range check, so they must match the numeric
                // values of the library enums.
                LegendExpandMode mode = (LegendExpandMode)expandModeIndex;
                PredefinedLegendStyle predefinedStyle = (PredefinedLegendStyle)predefinedStyleIndex;
                // The predefined style is applied before the data settings, so the expand mode and
                // the row and column counts given here are the last values assigned.
                legend.SetPredefinedLegendStyle(predefinedStyle);
                legend.Data.ExpandMode = mode;
                legend.Data.RowCount = rowCount;
                legend.Data.ColCount = colCount;
            }
        }
        public void setLegendWidth(int width)
        {
            if (_chartControl == null)
            {
                return;
            }
            if (width < 0)
            {
                width = 0;
            }
            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                // The width is in pixels while the height fills 100 percent of the parent; for
                // example setLegendWidth(-20) ends as a 0-pixel-wide, full-height legend.
                legend.Size = new NSizeL(new NLength(width, NGraphicsUnit.Pixel),
                                                        new NLength(100, NRelativeUnit.ParentPercentage));
                // Automatic sizing is switched off so that the legend keeps the size set above.
                legend.UseAutomaticSize = false;
            }
        }
        public void setChartWidth(int width)
        {
            if (_chartControl == null)
            {
                return;
            }
            if (width < 0)
            {
                width = 0;
            }
            NChart chart = _chartControl.Charts[0];
            if (chart != null)
            {
                // The chart uses the same shape as the legend: a pixel width and the full parent
                // height, with negative input already clamped to 0.
                chart.Size = new NSizeL(new NLength(width, NGraphicsUnit.Pixel),
                                                        new NLength(100, NRelativeUnit.ParentPercentage));
            }
        }

        public void setChartMargins(int left, int top, int right, int bottom)
        {
            if (_chartControl == null)
            {
                return;
            }
            NChart chart = _chartControl.Charts[0];
            if (chart != null)
            {
                // All four margins are percentages of the parent, given in left, top, right,
                // bottom order.
                chart.Margins = new NMarginsL(new NLength(left, NRelativeUnit.ParentPercentage),
                                                new NLength(top, NRelativeUnit.ParentPercentage),
                                                new NLength(right, NRelativeUnit.ParentPercentage),
                                                new NLength(bottom, NRelativeUnit.ParentPercentage));
            }
        }
        public void removeAllSeries()
        {
            // The id table is cleared before the null check, so ids are forgotten even when there
            // is no control to clear.
            _seriesTable.Clear();
            if (_chartControl == null)
            {
                return;
            }
            _chartControl.Charts[0].Series.Clear();
        }

        public void removeAllAxis()
        {
            if (_chartControl == null)
            {
                return;
            }
            NChart chart = _chartControl.Charts[0];
            List<int> remvoeIds = new List<int>();
            // Every axis loses its constant lines, but only custom axes are hidden and pooled; the
            // primary axes stay visible.
            foreach (NAxis axis in chart.Axes)
            {
                axis.ConstLines.RemoveAllChildren();
                if (axis.IsCustomAxis())
                {
                    remvoeIds.Add(axis.Id);
                    if (!_axisPool.Contains(axis))
                    {
                        _axisPool.Add(axis);
                    }
                    // Hidden custom axes remain in chart.Axes; the pool is what lets getAxis reuse
                    // them rather than add new ones.
                    axis.Visible = false;
                }
            }
            // With the table empty, the next new axis id that getAxis sees is mapped to the
            // primary Y axis again.
            _axisTable.Clear();
        }

        public void updateControl()
        {
            _chartControl.Refresh();
        }

        public void setVisible(bool isVisible)
        {
            if (_chartControl == null)
                return;
            // A call from a thread other than the control's is queued to its dispatcher with
            // BeginInvoke and returns at once, so the visibility changes later, on the UI thread,
            // through a second call to this method.
            if (!_chartControl.Dispatcher.CheckAccess())
            {
                this._chartControl.Dispatcher.BeginInvoke(new Action<bool>(setVisible), new object[] { isVisible });
                return;
            }
            if (isVisible)
            {
                _chartControl.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the control's layout space.
                _chartControl.Visibility = Visibility.Hidden;
            }
        }

        public void addConstLine(IConstLine constLine)
        {
            if (constLine == null)
                return;
            // Lines on "OX" (a case-sensitive match here) need the vertical flag; lines on any
            // other axis, including a null id, need the horizontal one.
            if (constLine.AxisId == "OX" && !_isEnableVerticalConstLines)
                return;
            if (constLine.AxisId != "OX" && !_isEnableHorizontalConstLines)
                return;
            // getAxis returns null here for a null id; for a new id it also registers an axis,
            // even if the length check below then drops the line.
            if (this.getAxis(constLine.AxisId) == null)
                return;
            ISeriesData seriesData = new CSeriesData();
            List<ISeriesDataPoint> arr = new List<ISeriesDataPoint>();
            // Lengths below 0.1, including the 0 left by a default CConstLine, produce no series.
            if (constLine.Length < 0.1)
                return;
            // The line becomes a two-point series from X = 0 to X = Length at height Value; for
            // Length 10 and Value 3 the points are (0, 3) and (10, 3), stamped with the start and
            // end times.
            ISeriesDataPoint point = new CSeriesDataPoint(0, constLine.Value);
            point.MeasureTime = constLine.StartTime;
            arr.Add(point);
            point = new CSeriesDataPoint(constLine.Length, constLine.Value);
            point.MeasureTime = constLine.EndTime;
            arr.Add(point);
            // The line's text serves as the series id, and the axis id doubles as the quantity.
            seriesData.SeriesId = constLine.Text;
            seriesData.Points = arr;
            seriesData.AxisId = constLine.AxisId;
            seriesData.Quantity = constLine.AxisId;
            seriesData.LineWidth = 2;
            // Only the RGB channels are copied, so the series colour is opaque whatever alpha the
            // line carries.
            seriesData.LineColor = System.Windows.Media.Color.FromArgb(255, constLine.Color.R, constLine.Color.G, constLine.Color.B);
            seriesData.IsConstLineSeries = true;
            this.setSeriesData(seriesData);
        }


        private NSeries getSeries(string seriesId)
        {
            NChart chart = _chartControl.Charts[0];
            NSeries series = null;
            if (_seriesTable.ContainsKey(seriesId))
            {
                series = _seriesTable[seriesId];
            }
            else
            {
                NLineSeries lineSeries = new NLineSeries();
                // A new series goes right after the last series whose Tag is null, blank or not a
                // string, so a trailing run of series with non-blank string tags stays at the end.
                // For tags [null, null, "a"] the scan stops at index 1 and the insert is at 2; if
                // every tag is a non-blank string the scan ends at -1 and the insert is at 0.
                int index = chart.Series.Count - 1;
                for (; index >= 0; index--)
                {
                    if (string.IsNullOrWhiteSpace(chart.Series[index].Tag as string))
                        break;
                }
                chart.Series.Insert(index + 1, lineSeries);
                // The colour index is the series count after insertion, so the first series takes
                // palette entry 1, not 0.
                lineSeries.BorderStyle.Color = getContrastColor(chart.Series.Count);
                lineSeries.UseXValues = true;
                lineSeries.DataLabelStyle.Visible = false;
                series = lineSeries;
                _seriesTable.Add(seriesId, series);
            }
            return series;
        }
        private NAxis getAxis(string axisId)
        {
            if (axisId == null)
                return null;
            NChart chart = _chartControl.Charts[0];
            NAxis axis = null;
            // The X id is matched case-insensitively and never enters the axis table.
            if (axisId.Equals("OX", StringComparison.InvariantCultureIgnoreCase))
            {
                axis = chart.Axis(StandardAxis.PrimaryX);
            }
            else if (_axisTable.ContainsKey(axisId))
            {
                axis = _axisTable[axisId];
            }
            else
            {
                // The first Y id after a reset takes the primary Y axis; later ids take a pooled
                // axis, newest first, or else a new custom Y axis docked on the left.
                if (_axisTable.Count == 0)
                {
                    axis = chart.Axis(StandardAxis.PrimaryY);
                    _axisTable.Add(axisId, axis);
                }
                else
                {
                    if (_axisPool.Count > 0)
                    {
                        axis = _axisPool.Last();
                        _axisPool.RemoveAt(_axisPool.Count - 1);
                    }
                    else
                    {
                        axis = chart.Axes.AddCustomAxis(AxisOrientation.Y, AxisDockZone.Left);
                        axis.Anchor = new NDockAxisAnchor(AxisDockZone.Left, true);
                    }
                    _axisTable.Add(axisId, axis);
                }
            }
            return axis;
        }
        public static Color getContrastColor(int index)
        {
            if (_contrastColors == null)
            {
                _contrastColors = getDefaultLineColors();
            }
            // Indices past the end fall back to 0 rather than cycling, so every index beyond the
            // palette gets the first colour.
            if (index >= _contrastColors.Count)
            {
                index = 0;
            }
            return _contrastColors[index];
        }
        public static List<Color> getDefaultLineColors()
        {
            // The palette starts with this fixed list, then the remaining colours of a 6-level RGB
            // grid are appended in shuffled order.
            List<Color> colorList = new List<Color>();
            colorList.Add(Color.FromArgb(51, 0, 153));
            colorList.Add(Color.FromArgb(255, 0, 51));
            colorList.Add(Color.FromArgb(51, 204, 0));
            colorList.Add(Color.FromArgb(204, 153, 51));
            colorList.Add(Color.FromArgb(0, 255, 255));
            colorList.Add(Color.FromArgb(204, 0, 102));
            colorList.Add(Color.FromArgb(102, 255, 153));
            colorList.Add(Color.FromArgb(153, 153, 153));
            colorList.Add(Color.FromArgb(255, 0, 255));
            colorList.Add(Color.FromArgb(153, 204, 153));
            colorList.Add(Color.FromArgb(172, 168, 255));
            colorList.Add(Color.FromArgb(255, 153, 102));
            colorList.Add(Color.FromArgb(252, 208, 255));
            colorList.Add(Color.FromArgb(51, 153, 255));
            colorList.Add(Color.FromArgb(204, 201, 153));
            colorList.Add(Color.FromArgb(204, 0, 255));
            colorList.Add(Color.FromArgb(222, 228, 17));
            colorList.Add(Color.FromArgb(249, 169, 206));
            colorList.Add(Color.FromArgb(198, 178, 6));
            colorList.Add(Color.FromArgb(5, 133, 96));
            colorList.Add(Color.FromArgb(248, 227, 42));
            colorList.Add(Color.FromArgb(129, 228, 17));
            colorList.Add(Color.FromArgb(233, 88, 155));
            colorList.Add(Color.FromArgb(246, 199, 136));
            colorList.Add(Color.FromArgb(136, 214, 246));
            colorList.Add(Color.FromArgb(193, 251, 70));
            colorList.Add(Color.FromArgb(136, 246, 226));
            colorList.Add(Color.FromArgb(122, 91, 26));
            colorList.Add(Color.FromArgb(29, 82, 170));
            colorList.Add(Color.FromArgb(179, 199, 138));
            colorList.Add(Color.FromArgb(213, 74, 11));
            colorList.Add(Color.FromArgb(210, 147, 203));
            colorList.Add(Color.FromArgb(18, 137, 140));
            colorList.Add(Color.FromArgb(230, 5, 176));
            colorList.Add(Color.FromArgb(0, 0, 0));

            //这些颜色与白色背景太接近，不能作为其它颜色
            Color[] excludedColors = new Color[] {              
                        Color.FromArgb(255, 255, 255),
                        Color.FromArgb(255, 255, 153),
                        Color.FromArgb(204, 255, 255),
                        Color.FromArgb(0, 153, 0),
                        Color.FromArgb(255, 255, 0),
                        Color.FromArgb(255, 255, 204),
                        Color.FromArgb(222, 255, 102),
                        Color.FromArgb(0, 0, 255),
                        Color.FromArgb(153, 255, 0),
                        Color.FromArgb(255, 204, 153)};
            // Each channel takes one of these six levels, giving the 216 grid colours walked
            // below.
            int[] intensity = new int[] { 0, 51, 102, 153, 204, 255 };
            int count = intensity.Length * intensity.Length * intensity.Length; // 6 * 6 * 6 = 216
            int xIndex;
            int yIndex;
            int zIndex;
            // x is the fastest counter and drives red, then y drives green and z blue, like the
            // digits of a base-6 number; at i = 7 the indices are 1, 1, 0, giving (51, 51, 0).
            zIndex = yIndex = xIndex = 0;
            List<Color> validColors = new List<Color>();
            for (int i = 0; i < count; i++)
            {
                Color cl = Color.FromArgb(intensity[xIndex], intensity[yIndex], intensity[zIndex]);
                // Grid colours already in the fixed list or in the excluded set are skipped, so
                // the grid never repeats a fixed entry.
                if (excludedColors.Contains(cl) == false
                    && colorList.Contains(cl) == false)
                {
                    validColors.Add(cl);
                }
                xIndex++;
                if (xIndex >= intensity.Length)
                {
                    xIndex = 0;
                    yIndex++;
                    if (yIndex >= intensity.Length)
                    {
                        yIndex = 0;
                        zIndex++;
                    }
                    // This wrap fires only after the last of the 216 steps, so it does not change
                    // which colours are produced.
                    if (zIndex >= intensity.Length)
                    {
                        zIndex = 0;
                    }
                }
            }
            // A fixed seed makes the shuffle give the same order each time it runs, so a series
            // index maps to the same colour every time.
            Random random = new Random(5);
            while (validColors.Count > 0)
            {
                // Picking a random index and removing it moves every valid colour exactly once, in
                // random order, into the palette.
                int rindex = random.Next(validColors.Count);
                colorList.Add(validColors[rindex]);
                validColors.RemoveAt(rindex);
            }
            return colorList;
        }
        private LinePattern intToPattern(int lineType)
        {
            LinePattern[] patterns = new LinePattern[]{
                                                      LinePattern.Solid,
                                                      LinePattern.Dash,
                                                      LinePattern.DashDot,
                                                      LinePattern.DashDotDot,
                                                      LinePattern.Dot
                                                  };
            // Out-of-range types fall back to Solid; for example 3 gives DashDotDot and 7 gives
            // Solid.
            if (lineType < 0 || lineType >= patterns.Length)
            {
                lineType = 0;
            }
            return patterns[lineType];
        }

        /// <summary>
        /// Gates addConstLine for lines on any axis other than "OX".
        /// </summary>
        public bool IsEnableHorizontalConstLines
        {
            get
            {
                return _isEnableHorizontalConstLines;
            }
            set
            {
                _isEnableHorizontalConstLines = value;
            }
        }

        /// <summary>
        /// Gates addConstLine for lines on the "OX" axis.
        /// </summary>
        public bool IsEnableVerticalConstLines
        {
            get
            {
                return _isEnableVerticalConstLines;
            }
            set
            {
                _isEnableVerticalConstLines = value;
            }
        }
    }
}
