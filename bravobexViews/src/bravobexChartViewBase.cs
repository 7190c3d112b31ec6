/*
 * Turns domain objects into chart series and axis settings for a chart view. getDataForObject
 * dispatches on the object's runtime type. Convertors read their records directly, sensors and
 * active devices fetch records through a query sent on the message bus, groups are walked
 * recursively, and data sources are followed to their linked object. Each series gets a threshold
 * line for every warning or critical zone that is enabled, colored from configuration. The
 * protected date range and X auto-scale flag drive both the record filters and the X axis
 * settings, so derived views should set them before the chart asks for data or settings.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Chart;
using telrara.Views;
using telrara.Executors;
using telrara.Objects;
using telrara.Data;
using telrara.Buses;

using bravobex.Objects;
using bravobex.Adapters;
using IDataRecord = telrara.Data.IDataRecord;
using ISensor = bravobex.Objects.ISensor;

namespace bravobex.Views
{
    public abstract class bravobexChartViewBase : CChartView
    {
        #region protected methods

        /// <summary>
        /// These bounds become StartDate and EndDate of every record filter and the X axis limits
        /// in getSettingsForObject. The defaults span the whole DateTime range.
        /// </summary>
        protected DateTime _minDate = DateTime.MinValue;
        protected DateTime _maxDate = DateTime.MaxValue;
        /// <summary>
        /// Copied into OXAxisSettings.IsAutoScale for sensor, convertor and data-source objects.
        /// </summary>
        protected bool _isAutoScaleX = true;
        protected bool _isUserDefinedInterval = false;

        /// <summary>
        /// Appends zero or more series for obj to result. The type checks run in a fixed order, so
        /// an object that is both a convertor and a sensor is handled as a convertor. A null
        /// object, or one matching none of the types, adds nothing.
        /// </summary>
        protected override void getDataForObject(telrara.Objects.IObject obj, List<Chart.ISeriesData> result)
        {
            if (result == null)
            {
                return;
            }

            if (obj is IDataConvertor)
            {
                IDataConvertor convertor = obj as IDataConvertor;
                getDataForConvertor(convertor, result);
                return;

            }

            // An active device that is not an ISensor takes the same path but gets the fallback
            // quantity and no zone lines.
            if (obj is ISensor || obj is IActiveDevice)
            {
                getDataForSensor(obj, result);
                return;
            }


            if (obj is telrara.Objects.CGroupObject)
            {
                // Members are visited in order and nested groups are flattened into the same
                // result list.
                foreach (IObject iObject in (obj as CGroupObject).getObjects())
                {
                    getDataForObject(iObject, result);
                }
                return;
            }

            if (obj is IDataSource)
            {
                IDataSource converter = obj as IDataSource;

                // A null LinkedObject fails every type check in the recursive call, so it adds
                // nothing.
                getDataForObject(converter.LinkedObject, result);
            }
        }


        /// <summary>
        /// Builds a single series from the convertor's records inside the current date window and
        /// appends it to data.
        /// </summary>
        private void getDataForConvertor(IDataConvertor convertor, List<Chart.ISeriesData> data)
        {
            if (convertor == null)
            {
                return;
            }
            if (data == null)
            {
                return;
            }

            IFindFilter filter = new CFindFilter();

            filter.StartDate = _minDate;
            filter.EndDate   = _maxDate;

            List<IDataRecord> rawData = new List<IDataRecord>();
            // The convertor fills rawData itself and does not return a new list.
            convertor.getData(rawData, filter);

            List<ISeriesDataPoint> seriesData = convertToDataPoints(rawData);

            ISeriesData series = new CSeriesData();
            series.Quantity = convertor.QuantityName;
            series.SeriesId = convertor.getName();
            series.Points = seriesData;

            // The axis title here is the raw quantity name, while the sensor path uses a localized
            // "AxisTitle_" key.
            series.AxisTitle = series.Quantity;

            // Zone colors come from configuration, defaulting to red for critical and yellow for
            // warning. They are converted from WPF colors because the chart takes System.Drawing
            // colors.
            System.Drawing.Color ccc = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("CriticalHighColor",  System.Windows.Media.Colors.Red));
            System.Drawing.Color ccc2 = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("CriticalLowColor", System.Windows.Media.Colors.Red));
            System.Drawing.Color cccc = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("WarningHighColor",  System.Windows.Media.Colors.Yellow));
            System.Drawing.Color cccc2 = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("WarningLowColor", System.Windows.Media.Colors.Yellow));

            // One variable is reused, but every enabled zone adds its own line. The order is
            // warning high, warning low, critical low, critical high.
            IConstLine constLine = null;
            if (convertor.IsWarningHighZoneEnabled)
            {
                constLine = new CConstLine(series.Quantity, cccc, convertor.WarningHighValue);
                constLine.Text = LocalizerBus.getL("WarningHighValue");
                series.addConstLine(constLine, false);
            }
            if (convertor.IsWarningLowZoneEnabled)
            {
                constLine = new CConstLine(series.Quantity, cccc2, convertor.WarningLowValue);
                constLine.Text = LocalizerBus.getL("WarningLowValue");
                series.addConstLine(constLine, false);
            }
            if (convertor.IsCriticalLowZoneEnabled)
            {
                constLine = new CConstLine(series.Quantity, ccc2, convertor.CriticalLowValue);
                constLine.Text = LocalizerBus.getL("CriticalLowValue");
                series.addConstLine(constLine, false);
            }
            if (convertor.IsCriticalHighZoneEnabled)
            {
                constLine = new CConstLine(series.Quantity, ccc, convertor.CriticalHighValue);
                constLine.Text = LocalizerBus.getL("CriticalHighValue");
                series.addConstLine(constLine, false);
            }

            data.Add(series);
        }

        /// <summary>
        /// Fetches a device's records through a GET_RECORDS query for the "sensors" section and its
        /// data source ID, then builds one series for them.
        /// </summary>
        private void getDataForSensor(telrara.Objects.IObject device, List<Chart.ISeriesData> data)
        {
            if (device == null)
            {
                return;
            }
            if (data == null)
            {
                return;
            }
            // Null when the device is only an IActiveDevice. This controls the quantity fallback
            // and the skipping of zone lines below.
            ISensor sensor = device as ISensor;

            String dataId = device.getDataSourceID();

            CQuery query = new CQuery((int)telrara.Info.QueryCode.GET_RECORDS);
            query.setParameter("SectionId", "sensors");
            query.setParameter("SourceId", dataId);
            // The device itself travels with the query so the handler can see which object asked
            // for the records.
            query.setParameter("LinkedObject", device);

            IFindFilter filter = new CFindFilter("sensors", dataId);

            filter.StartDate = _minDate;
            filter.EndDate = _maxDate;

            query.setParameter("Filter", filter);

            // DataRecords is read right after sendQuery returns, so the handler has to fill it
            // during the call.
            MessageBus.sendQuery(query);
            List<IDataRecord> rawData = query.getParameter<List<IDataRecord>>("DataRecords");
            List<ISeriesDataPoint> seriesData = convertToDataPoints(rawData);

            ISeriesData series = new CSeriesData();
            if (sensor != null)
            {
                series.Quantity = sensor.QuantityName;
            }
            else
            {
                // With the fallback, the axis title lookup below becomes "AxisTitle_T".
                series.Quantity = "T";
            }

            series.SeriesId = device.getName();
            series.Points = seriesData;

            // For example, a quantity of "T" gives the localization key "AxisTitle_T".
            series.AxisTitle = LocalizerBus.getL("AxisTitle_" + series.Quantity);

            System.Drawing.Color ccc = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("CriticalHighColor",  System.Windows.Media.Colors.Red));
            System.Drawing.Color ccc2 = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("CriticalLowColor", System.Windows.Media.Colors.Red));
            System.Drawing.Color cccc = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("WarningHighColor",  System.Windows.Media.Colors.Yellow));
            System.Drawing.Color cccc2 = this.fromWpfColor(telrara.Buses.ConfigBus.getParameter<System.Windows.Media.Color>("WarningLowColor", System.Windows.Media.Colors.Yellow));
            
            IConstLine constLine = null;

            // Thresholds live on the sensor, so a device that is not a sensor gets a bare series.
            if (sensor != null)
            { 
                if (sensor.IsWarningHighZoneEnabled)
                {
                    constLine = new CConstLine(series.Quantity, cccc, sensor.WarningHighValue);
                    constLine.Text = LocalizerBus.getL("WarningHighValue");
                    series.addConstLine(constLine, false);
                }
                if (sensor.IsWarningLowZoneEnabled)
                {
                    constLine = new CConstLine(series.Quantity, cccc2, sensor.WarningLowValue);
                    constLine.Text = LocalizerBus.getL("WarningLowValue");
                    series.addConstLine(constLine, false);
                }
                if (sensor.IsCriticalLowZoneEnabled)
                {
                    constLine = new CConstLine(series.Quantity, ccc2, sensor.CriticalLowValue);
                    constLine.Text = LocalizerBus.getL("CriticalLowValue");
                    series.addConstLine(constLine, false);
                }
                if (sensor.IsCriticalHighZoneEnabled)
                {
                    constLine = new CConstLine(series.Quantity, ccc, sensor.CriticalHighValue);
                    constLine.Text = LocalizerBus.getL("CriticalHighValue");
                    series.addConstLine(constLine, false);
                }
            }
            data.Add(series);
        }




        /// <summary>
        /// For sensors, convertors and data sources, the base settings are extended with localized
        /// axis titles and the view's X range and auto-scale flag. Any other object gets the base
        /// settings unchanged. The sensor check comes first, so an object that is also a data
        /// source takes that branch.
        /// </summary>
        protected override IChartSettings getSettingsForObject(IObject obj)
        {
            if (obj is ISensor)
            {
                ISensor dataSource = obj as ISensor;
                IChartSettings settings = base.getSettingsForObject(obj);
                if (dataSource != null)
                {
                    settings.OYAxisSettings.Title = LocalizerBus.getL("AxisTitle_" + dataSource.QuantityName);
                }
                // Every branch uses the same time-axis title key, "AxisTitle_Time".
                settings.OXAxisSettings.Title = LocalizerBus.getL("AxisTitle_Time");
                settings.OXAxisSettings.IsAutoScale = _isAutoScaleX;
                settings.OXAxisSettings.MinValue = _minDate;
                settings.OXAxisSettings.MaxValue = _maxDate;

                return settings;
            }
            if (obj is IDataConvertor)
            {
                IDataConvertor dataSource = obj as IDataConvertor;
                IChartSettings settings = base.getSettingsForObject(obj);
                if (dataSource != null)
                {
                    settings.OYAxisSettings.Title = LocalizerBus.getL("AxisTitle_" + dataSource.QuantityName);
                }
                settings.OXAxisSettings.Title = LocalizerBus.getL("AxisTitle_Time");
                settings.OXAxisSettings.IsAutoScale = _isAutoScaleX;
                settings.OXAxisSettings.MinValue = _minDate;
                settings.OXAxisSettings.MaxValue = _maxDate;

                return settings;
            }
            if (obj is IDataSource)
            {
                IDataSource dataSource = obj as IDataSource;
                IChartSettings settings = base.getSettingsForObject(obj);
                if (dataSource != null)
                {
                    if (dataSource is ISensor)
                    {
                        settings.OYAxisSettings.Title = LocalizerBus.getL("AxisTitle_" + (dataSource as ISensor).QuantityName);
                    }
                }
                settings.OXAxisSettings.Title = LocalizerBus.getL("AxisTitle_Time");
                settings.OXAxisSettings.IsAutoScale = _isAutoScaleX;
                settings.OXAxisSettings.MinValue = _minDate;
                settings.OXAxisSettings.MaxValue = _maxDate;

                return settings;
            }

            return base.getSettingsForObject(obj);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Copies alpha, red, green and blue unchanged, so no precision is lost between the two
        /// color types.
        /// </summary>
        private System.Drawing.Color fromWpfColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        #endregion
    }
}
