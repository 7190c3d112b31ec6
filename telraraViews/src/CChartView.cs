using System;
using System.Collections.Generic;
using System.Linq;

using Chart;
using telrara.Buses;
using telrara.Objects;
using telrara.Data;

namespace telrara.Views
{
	/// <summary>
	/// Specific view class for chart representation of data.
	/// </summary>
	public abstract class CChartView : CCursorView
	{
		#region Fields 

		/// <summary>
		/// Chart control.
		/// </summary>
		protected CChart _chart;
		/// <summary>
		/// Default chart settings.
		/// </summary>
		private CChartSettings _defaultChartSettings;
		/// <summary>
		/// Object selected to show in the chart.
		/// </summary>
		protected IObject _selectedObject;
		/// <summary>
		/// Defines need update chart.
		/// </summary>
		protected bool _isNeedUpdate;
		/// <summary>
		/// Defines is chart is in updating state.
		/// </summary>
		protected bool _isInUpdate;
		
		#endregion

		#region Properties

		public IObject SelectedObject
		{
			get
			{
				return _selectedObject;
			}
			set
			{
				_selectedObject = value;
			}
		}
		
		#endregion

		#region Initialization

		/// <summary>
		/// Do specific view initialization.
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			_defaultChartSettings = new CChartSettings();
			// The time-axis title is localized once here and shared by every object that uses the
			// default settings.
			_defaultChartSettings.OXAxisSettings.Title = LocalizerBus.getL("TimeAxisTitle");
		}
		/// <summary>
		/// Link specific view to the control.
		/// </summary>
		/// <param name="control">Control object to link.</param>
		public override void linkWithControl(object control)
		{
			// The chart is created only once. Later calls with another control leave the existing
			// chart unchanged.
			if (_chart == null)
			{
				_chart = new CChart(control);
				// The warning and critical levels are horizontal const lines.
				_chart.IsEnableHorizontalConstLines = true;
			}
		}

		#endregion

		#region Updating methods

		/// <summary>
		/// Update view state.
		/// </summary>
		public override void update()
		{
			base.update();
			fullUpdateChart();
		}
		/// <summary>
		/// Do graphical interface actions when cursor changed.
		/// </summary>
		public override void onCursorChanged()
		{
			base.onCursorChanged();
			// Runs the full redraw on the calling thread, so the chart control is touched only from
			// that thread. A second redraw requested while one is running is caught by the
			// _isInUpdate check below.
			fullUpdateChart();
		}
		/// <summary>
		/// Fully update chart.
		/// </summary>
		public virtual void fullUpdateChart()
		{
			// Nothing is drawn until a control has been linked.
			if (_chart == null)
				return;

			//Do cashing update requests to prevent recursions.
			if (_isInUpdate)
			{
				// A request that arrives during a redraw only raises the flag and returns. It does
				// not start another pass, which keeps a redraw from re-entering itself.
				_isNeedUpdate = true;
				return;
			}
			_isInUpdate = true;
			try
			{

			// Legend settings.
			bool isLegendDocking = ConfigBus.getParameter<bool>("isChartLegendDocking", true);
			int legendSize = ConfigBus.getParameter<int>("ChartLegendSize", 100);

			// Clamps the configured size to 0..100, because the margin below is computed as 100 -
			// legendSize.
			if (legendSize < 0)
				legendSize = 0;
			if (legendSize > 100)
				legendSize = 100;

			if (isLegendDocking)
			{
				int xMode = (int)ChartLegendMode.LEGEND_DATA_AUTO;
				int yMode = (int)ChartLegendMode.LEGEND_DATA_AUTO;
				int dataVertAlign = (int)LegendVertAlign.LEGEND_VERT_ALIGN_CENTER;
				int dataHorAlign = (int)LegendHorAlign.LEGEND_HOR_ALIGN_LEFT;
				_chart.setLegendDataMode(xMode, yMode, dataHorAlign, dataVertAlign);

				int legendHorAlign = (int)LegendHorAlign.LEGEND_HOR_ALIGN_RIGHT;
				int legendVertAlign = (int)LegendVertAlign.LEGEND_VERT_ALIGN_TOP;
				_chart.setLegendLocation(50, 100, legendHorAlign | legendVertAlign);

				_chart.setLegendGridLineVisible(false);
				// The right margin leaves room for the docked legend. For example, a legendSize of
				// 30 gives a margin of 70, and 100 gives 0.
				_chart.setChartMargins(0, 0, 0, 100 - legendSize);
			}
			else
			{
				int xMode = (int)ChartLegendMode.LEGEND_DATA_AUTO;
				int yMode = (int)ChartLegendMode.LEGEND_DATA_AUTO;
				int dataVertAlign = (int)LegendVertAlign.LEGEND_VERT_ALIGN_CENTER;
				int dataHorAlign = (int)LegendHorAlign.LEGEND_HOR_ALIGN_LEFT;
				_chart.setLegendDataMode(xMode, yMode, dataHorAlign, dataVertAlign);

				int legendHorAlign = (int)LegendHorAlign.LEGEND_HOR_ALIGN_LEFT;
				int legendVertAlign = (int)LegendVertAlign.LEGEND_VERT_ALIGN_TOP;
				// An undocked legend is placed at the left top, with grid lines and no chart
				// margins.
				_chart.setLegendLocation(100, 0, legendHorAlign | legendVertAlign);

				_chart.setLegendGridLineVisible(true);				
				_chart.setChartMargins(0,0,0,0);
			}

			// An explicitly selected object takes priority. The cursor's current object is used
			// only when nothing is selected.
			IObject currentObject = _selectedObject;
			if (currentObject == null)
				currentObject = getCurrentObject();

			List<ISeriesData> resultSeries = new List<ISeriesData>();
			getDataForObject(currentObject, resultSeries);
			sortSeries(resultSeries);
			// Old series and axes are removed only after the new data has been gathered and
			// sorted. Series are then added in sorted order.
			_chart.removeAllSeries();
			_chart.removeAllAxis();

			IChartSettings settings = getSettingsForObject(currentObject);
			_chart.setChartSettings(settings);

			// The range starts at the widest possible bounds. Both values are passed by ref so
			// that each series can adjust them in turn.
			DateTime minTime = DateTime.MinValue;
			DateTime maxTime = DateTime.MaxValue;
			foreach (ISeriesData dataSeries in resultSeries)
				dataSeries.getMinMaxTime(ref minTime, ref maxTime);

			foreach (ISeriesData dataSeries in resultSeries)
			{
				//Add constline
				if (dataSeries.ConstLines != null && minTime > DateTime.MinValue && maxTime < DateTime.MaxValue)
				{
					foreach (IConstLine constLine in dataSeries.ConstLines)
					{
						// Each line is set to cover the whole time range of all series, not just
						// its own series.
						constLine.Length = 1;
						constLine.StartTime = minTime;
						constLine.EndTime = maxTime;
					}
				}

				// The marker setting is read from configuration for each series, so it applies to
				// all of them alike.
				dataSeries.IsShowMarkers = ConfigBus.getParameter<bool>("IsShowMarkers", true);
				_chart.setSeriesData(dataSeries);
			}
			_chart.updateControl();
			// Called after the control is updated and with the same sorted list.
			setReverseData(resultSeries);
			updateMinMaxTimeIndicators(minTime, maxTime);
			}
			finally
			{
				_isInUpdate = false;
			}
		}
		/// <summary>
		/// Update indicators of min and max level's time if they are in range of the time axis.
		/// </summary>
		/// <param name="minTime">The time of the lowest level.</param>
		/// <param name="maxTime">The time of the highest level.</param>
		protected virtual void updateMinMaxTimeIndicators(DateTime minTime, DateTime maxTime)
		{
		}
		
		#endregion

		#region Help methods
		
		/// <summary>
		/// Sort series in depend from their meaning.
		/// </summary>
		/// <param name="series">Series to sort.</param>
		protected virtual void sortSeries(List<ISeriesData> series)
		{

		}
		/// <summary>
		/// Sets series data if reverse value is True.
		/// </summary>
		/// <param name="seriesData">Series to set.</param>
		protected virtual void setReverseData(List<ISeriesData> seriesData)
		{

		}
		/// <summary>
		/// Get data series for assigned object.
		/// </summary>
		/// <param name="obj">Object to get data series for.</param>
		/// <param name="result">Linst where result must be added.</param>
		protected virtual void getDataForObject(IObject obj, List<ISeriesData> result)
		{
			// Default data for views that do not override this method: 100 points with x from 0 to
			// 99 and a random y from 0 to 99.
			ISeriesData test = new CSeriesData();
			List<ISeriesDataPoint> points = new List<ISeriesDataPoint>();
			Random r = new Random();

			for (int i = 0; i < 100; i++)
			{
				ISeriesDataPoint point = new CSeriesDataPoint(i, r.Next(100));
				points.Add(point);
			}
			test.SeriesId = "Test";
			test.Points = points;

			result.Add(test);
		}
		/// <summary>
		/// Get settings of chart for assigned object.
		/// </summary>
		/// <param name="obj">Object to get settings for.</param>
		/// <returns>Chart settings.</returns>
		protected virtual IChartSettings getSettingsForObject(IObject obj)
		{
			return _defaultChartSettings;
		}
		/// <summary>
		/// Convert assigned records to chart data points.
		/// </summary>
		/// <param name="records">Records to convert.</param>
		/// <returns>Collection of chart data points.</returns>
		protected List<ISeriesDataPoint> convertToDataPoints(List<IDataRecord> records)
		{
			// The capacity is preset to the record count. The result holds one point per record,
			// in the same order.
			List<ISeriesDataPoint> resultPoints = new List<ISeriesDataPoint>(records.Count);

			for (int i = 0; i < records.Count; i++)
			{
				IDataRecord record = records[i];
				ISeriesDataPoint point = new CSeriesDataPoint(record.MeasureTime, record.Value);
				resultPoints.Add(point);
			}

			return resultPoints;
		}
		
		#endregion

		#region Control visibility methods

		/// <summary>
		/// Apply control visibility state.
		/// </summary>
		/// <param name="isVisible">Visibility.</param>
		protected override void setControlsVisible(bool isVisible)
		{
			// Requires linkWithControl to have been called first, otherwise _chart is null.
			_chart.setVisible(isVisible);
		}

		#endregion

		#region Commands

		public void setLegendWidth(int width)
		{
			_chart.setLegendWidth(width);
		}
		public void setChartWidth(int width)
		{
			_chart.setChartWidth(width);
		}
		
		#endregion
	}
}
