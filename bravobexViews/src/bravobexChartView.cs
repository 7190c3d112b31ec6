/*
 * Runs a chart view that switches between a 3D mode and a chart mode. It takes its toolbar
 * controls one at a time and keeps the displayed time range and redraws in step with messages on
 * MessageBus. New data for the current object only sets the _isNeedUpdate flag, and a 10-second
 * timer turns that flag into one fullUpdateChart call on the UI thread. The date pickers and the
 * two range buttons write _minDate, _maxDate, _isAutoScaleX and _isUserDefinedInterval, redraw,
 * and publish the same values as DATA_FILTER_CHANGED. Drawing happens only in chart mode, and the
 * mode also decides which toolbar controls setControlsVisible shows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Timers;

using Xceed.Wpf.Toolkit;

using Nevron.Chart;
using Nevron.Chart.Wpf;

using telrara.Objects;
using telrara.Data;
using telrara.Buses;
using telrara.Utils;
using telrara.Views;

using bravobex.Objects;
using bravobex.Info;

using MessageBox = Xceed.Wpf.Toolkit.MessageBox;


namespace bravobex.Views
{
	public partial class bravobexChartView : bravobexChartViewBase
    {
 
	#region Propertie

        /// <summary>
        /// linkWithControl fills these fields in the order controls of each type arrive. A field
        /// stays null if no such control is linked, so the code checks each one for null before
        /// use.
        /// </summary>
        Button _btnUpdateInterval = null;
        ToggleButton _btnShowAllData = null;
        
        DateTimePicker _dtpStartTime = null;
        DateTimePicker _dtpEndTime = null;
        
        Label _lblFrom = null;
        Label _lblTo = null;
        
		Button _btnPrint = null;
		Button _btnPageSetup = null;
        Button _btnPrinterSetup = null;

		/// <summary>
		/// Created on the first print, page setup or printer setup click that finds an
		/// NChartControl, then reused.
		/// </summary>
		NPrintManager _printManager = null; 

        ToggleButton _btnShowMarkers = null;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread.
        /// </summary>
        Timer _updateTimer = null;
        
        TabControl _tcntMode = null;
        /// <summary>
        /// The view starts in 3D mode, so fullUpdateChart draws nothing until the mode tab selects
        /// the chart.
        /// </summary>
        ViewMode _viewMode = ViewMode.VIEW_MODE_3D;
        
    #endregion

    #region Construct

        public override void initialize()
        {
            base.initialize();
            
            // Registrations run after base.initialize, so they are added to whatever the base
            // class has already set up.
            addComponentName("nChartControl");
            addComponentName("btnShowAllData");
            addComponentName("btnUpdateInterval");
            
			addComponentName("btnPrint");
			addComponentName("btnPageSetup");
            addComponentName("btnPrinterSetup");
            
            addComponentName("btnShowMarkers");

            addComponentName("dtpStartDate");
            addComponentName("dtpEndDate");

            addComponentName("lblFrom");
            addComponentName("lblTo");

            addComponentName("tbMode");

            addSetVisibleClassName("bravobexSensor");
            addSetVisibleClassName("bravobexDataConvertor");
            addSetVisibleClassName("bravobexPolynomDataConvertor");
            addSetVisibleClassName("bravobexDeformationDataConvertor");
            addSetVisibleClassName("bravobexTensionDataConvertor");
            addSetVisibleClassName("bravobexDistanceDataConvertor");
            addSetVisibleClassName("bravobexDataSource");
            addSetVisibleClassName("bravobexIglaDatalogger");
            addSetVisibleClassName("bravobexAlviriaSensor");
            

            // NEW_DATA_ADDED only marks the chart as stale. MIN_MAX_INDICATOR_CHANGED is passed on
            // to updateMinMaxTimeIndicators.
            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.NEW_DATA_ADDED, onNewDataAdded);
            MessageBus.subscribeToMessage((int)BRAVOBEXMessageCode.MIN_MAX_INDICATOR_CHANGED, onMinMaxIndicatorChanged);

            // Ticks every 10000 ms (10 s), starting as soon as Enabled is set.
            _updateTimer = new Timer();
            _updateTimer.Interval = 10000;
            _updateTimer.Elapsed += new ElapsedEventHandler(_updateTimer_Elapsed);
            _updateTimer.Enabled = true;
            

        }

        void onMinMaxIndicatorChanged(object arg)
        {
            // A null argument or one of another type is ignored.
            IFindFilter filter = arg as IFindFilter;
            if(filter == null) return;

            updateMinMaxTimeIndicators(filter.StartDate, filter.EndDate);
        }

        void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // BeginInvoke queues the check and the redraw to the UI dispatcher, so the flag and
            // the chart are only touched on the UI thread and the timer thread does not wait.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_isNeedUpdate)
                {
                    // The flag is cleared before the call. In 3D mode fullUpdateChart returns at
                    // once, so that pending update is dropped rather than kept for a later tick;
                    // switching the tab to chart mode redraws anyway.
                    _isNeedUpdate = false;
                    fullUpdateChart();
                }
            }));
        }

        void onNewDataAdded(object args)
        {
            List<IDataRecord> records = args as List<IDataRecord>;
            // A null list, an argument of another type or an empty list changes nothing.
            if(records == null || records.Count == 0) return;

            List<string> checkIDs = new List<string>();
            IObject obj = getCurrentObject() as IObject;
            // For a sensor the match is on its data-source id; for a converter on those of the objects
            // linked to its data-source children. Any other current object leaves checkIDs empty,
            // so no record can match.
            if (obj is ISensor)
            {
                checkIDs.Add(obj.getDataSourceID());
            }
            else if (obj is IDataConvertor)
            {
                List<IDataSource> sources = new List<IDataSource>();
                // Fills the passed list with the converter's children of type IDataSource.
                obj.getAllChildsCast<IDataSource>(sources);
                foreach (IDataSource source in sources)            
                {
                    // Sources with no linked object add no id.
                    if(source.LinkedObject != null)
                        checkIDs.Add(source.LinkedObject.getDataSourceID());
                }
            }

            // Stops at the first match, because one match is enough to mark a redraw as due.
            // Example: checkIDs {"A"} with records whose SourceIDs are "B", "A", "C" sets the flag
            // at the second record.
            for(int i = 0; i < records.Count; i++)
            {
                if(checkIDs.Contains(records[i].SourceID))
                {
                    _isNeedUpdate = true;
                    return;
                }
            }
        }


        public override void fullUpdateChart()
        {
            // Outside chart mode nothing is drawn and _isNeedUpdate keeps its value.
            if (_viewMode != ViewMode.VIEW_MODE_CHART)
                return;

            // Cleared before the base draw so the next timer tick does not draw the same data
            // again.
            _isNeedUpdate = false;
            base.fullUpdateChart();
        }

		public override void linkWithControl(object control)
		{
			base.linkWithControl(control);
            
            // ToggleButton derives from ButtonBase, not Button, so toggles never reach this
            // branch. Buttons are taken by arrival: first Update, second Print, third Page setup,
            // fourth Printer setup. Any later Button gets no handler here.
            if (control is Button)
            {
                if (_btnUpdateInterval == null)
                {
                    _btnUpdateInterval = control as Button;
                    _btnUpdateInterval.Click += new RoutedEventHandler(btnUpdateInterval_Click);
                    _btnUpdateInterval.ToolTip = LocalizerBus.getL("Update");
                }
				else if(_btnPrint == null)
				{
					_btnPrint = control as Button;
					_btnPrint.Click += new RoutedEventHandler(btnPrint_Click); 
				}
				else if(_btnPageSetup == null)
				{
					_btnPageSetup = control as Button;
					_btnPageSetup.Click += new RoutedEventHandler(_btnPageSetup_Click);
				}
                else if (_btnPrinterSetup == null)
                {
                    _btnPrinterSetup = control as Button;
                    _btnPrinterSetup.Click += new RoutedEventHandler(_btnPrinterSetup_Click);
                }
            }
            else if (control is ToggleButton)
            {
                if (_btnShowAllData == null)
                {
                    _btnShowAllData = control as ToggleButton;
                    _btnShowAllData.ToolTip = LocalizerBus.getL("ShowAllData");
                    // IsChecked is set before the handlers are attached, so the initial state does
                    // not run btnShowAllData_Checked, which would reset the range and send a
                    // filter message.
                    _btnShowAllData.IsChecked = !_isUserDefinedInterval;
                    _btnShowAllData.Checked += new RoutedEventHandler(btnShowAllData_Checked);
                    _btnShowAllData.Unchecked += new RoutedEventHandler(btnShowAllData_Unchecked);
                }
                else if (_btnShowMarkers == null)
                {
                    bool isShow = ConfigBus.getParameter<bool>("IsShowMarkers", true);
                    _btnShowMarkers = control as ToggleButton;
                    _btnShowMarkers.ToolTip = LocalizerBus.getL("ShowMarkers");
                    // Again set before Checked and Unchecked are attached, so linking neither
                    // writes the config value back nor triggers a redraw.
                    _btnShowMarkers.IsChecked = isShow;
                    _btnShowMarkers.Checked += new RoutedEventHandler(_btnShowMarkers_Checked);
                    _btnShowMarkers.Unchecked += new RoutedEventHandler(_btnShowMarkers_Unchecked);
                }
            }
            else if(control is DateTimePicker)
            {
                // The first picker becomes the start and the second the end. Example: linked at
                // 14:00, they show 13:00 and 14:00. _minDate and _maxDate take these values only
                // when Update is clicked.
                if(_dtpStartTime == null)
                {
                    _dtpStartTime = control as DateTimePicker;
                    _dtpStartTime.Value = DateTime.Now.AddHours(-1);
                }
                else if(_dtpEndTime == null)
                {
                    _dtpEndTime = control as DateTimePicker;
                    _dtpEndTime.Value = DateTime.Now;
                }
            }
            else if(control is Label)
            {
                // The first label becomes From and the second To.
                if(_lblFrom == null)
                {
                    _lblFrom = control as Label;
                }
                else if(_lblTo == null)
                {
                    _lblTo = control as Label;
                }
            }
            else if (control is TabControl )
            {
                // Each TabControl passed in replaces _tcntMode and gets the selection handler.
                _tcntMode = control as TabControl;
                _tcntMode.SelectionChanged += new SelectionChangedEventHandler(_tcntMode_SelectionChanged);
            }
		}

        /// <summary>
        /// The tabs of tbMode follow the order of ViewMode: tab 0 is the 3D view, tab 1 the chart.
        /// The new mode is sent on VIEW_MODE_CHANGED, which the 3D view follows, and the chart is
        /// redrawn; fullUpdateChart draws only in chart mode.
        /// </summary>
        void _tcntMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from selectors inside the tabs; only the tab
            // control's own change switches the mode.
            if (e.Source != _tcntMode)
                return;

            // If no tab is selected, SelectedIndex is -1, which casts to neither mode.
            // fullUpdateChart then draws nothing, and setControlsVisible changes only what the
            // base class does.
            _viewMode = (ViewMode)_tcntMode.SelectedIndex;
            MessageBus.sendMessage((int)telrara.Info.MessageCode.VIEW_MODE_CHANGED, _viewMode);
            fullUpdateChart();
        }

        void _btnShowMarkers_Unchecked(object sender, RoutedEventArgs e)
        {
            // The choice is stored under IsShowMarkers, the same key read when the toggle is
            // linked, and then the chart is redrawn.
            ConfigBus.setParameter("IsShowMarkers", false);
			fullUpdateChart();
        }

        void _btnShowMarkers_Checked(object sender, RoutedEventArgs e)
        {
            ConfigBus.setParameter("IsShowMarkers", true);
			fullUpdateChart();
        }


		void _btnPrinterSetup_Click(object sender, RoutedEventArgs e)
		{
			// Null means there is no chart yet, or its control is not an NChartControl, and the
			// click does nothing. Dialog errors are shown in a message box instead of leaving the
			// click handler.
			NPrintManager printManager = getPrintManager();
			if(printManager == null) return;

			try
			{
                printManager.ShowPrintDialog();
			}
			catch(Exception exc)
			{
                MessageBox.Show(exc.Message);
			}
		}

		void _btnPageSetup_Click(object sender, RoutedEventArgs e)
		{
			// Same null check and error handling as the printer setup click.
			NPrintManager printManager = getPrintManager();
			if(printManager == null) return;

			try
			{
				printManager.ShowPageSetupDialog();
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}

		void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			// Opens the print preview; printing itself goes through the preview.
			NPrintManager printManager = getPrintManager();
			if(printManager == null) return;

			try
			{
				printManager.ShowPrintPreview();
			}
			catch(Exception exc)
			{
                MessageBox.Show(exc.Message);
			}
		}

		NPrintManager getPrintManager()
		{
			// Once created, the manager is returned from the cache. If creation fails, null is
			// returned, _printManager stays null, and the next click tries again.
			if(_printManager != null) return _printManager;
			if(_chart == null) return _printManager;
			NChartControl chartControl = _chart.getChartControl() as NChartControl;
			if(chartControl == null) return _printManager;

			// The manager is bound to the chart control's Document as it is at this point.
			_printManager = new NPrintManager(chartControl.Document);

			return _printManager;
		}

        void btnUpdateInterval_Click(object sender, RoutedEventArgs e)
        {
            if (_dtpStartTime != null)
            {
                // An empty picker leaves that end of the range open, using DateTime.MinValue here
                // and DateTime.MaxValue for the end. If a picker was never linked, the earlier
                // value is kept.
                _minDate = _dtpStartTime.Value.HasValue ? _dtpStartTime.Value.Value : DateTime.MinValue;
            }

            if (_dtpEndTime != null)
            {
                _maxDate = _dtpEndTime.Value.HasValue ? _dtpEndTime.Value.Value : DateTime.MaxValue;
            }

            // A user-chosen interval turns off X autoscaling.
            _isAutoScaleX = false;
            _isUserDefinedInterval = true;
            if(_btnShowAllData != null)
                _btnShowAllData.IsChecked = false;

            // Redraws first, then publishes the range. In 3D mode the redraw is skipped but the
            // filter message is still sent.
            fullUpdateChart();
            sendChangeFilterMessage();

        }

        /// <summary>
        /// Unchecking keeps the current range; a new range only takes effect through the Update
        /// button.
        /// </summary>
        void btnShowAllData_Unchecked(object sender, RoutedEventArgs e)
        {
            
        }

        void btnShowAllData_Checked(object sender, RoutedEventArgs e)
        {
            // MinValue and MaxValue leave both ends open, and X autoscaling is turned back on.
            _minDate = DateTime.MinValue;
            _maxDate = DateTime.MaxValue;
            _isAutoScaleX = true;
            _isUserDefinedInterval = false;

            fullUpdateChart();
            
            sendChangeFilterMessage();
        }

        void sendChangeFilterMessage()
        {
            // Each call builds a new filter that holds the four current range values.
            IFindFilter filter = new CFindFilter();
            filter.StartDate = _minDate;
            filter.EndDate = _maxDate;
            filter.IsAutoScaleX = _isAutoScaleX;
            filter.IsUserDefinedInterval = _isUserDefinedInterval;
            
            MessageBus.sendMessage((int)telrara.Info.MessageCode.DATA_FILTER_CHANGED, filter);
        }

        public override bool isCreatable()
        {
            return true;
        }

        void onUpdateChartMessage(object args)
        {
            fullUpdateChart();
        }

        #endregion

        #region Control visibile

        /// <summary>
        /// In Chart mode all controls follow isVisible. In 3D mode the range controls are
        /// always shown and the print and marker controls always hidden, whatever isVisible says.
        /// Other modes change nothing beyond the base class.
        /// </summary>
        protected override void setControlsVisible(bool isVisible)
        {
            // The base class runs first, then the mode-specific settings below override the
            // controls this class owns.
            base.setControlsVisible(isVisible);

            if (_viewMode == ViewMode.VIEW_MODE_CHART)
            {
                if (isVisible)
                {
                    if (_btnUpdateInterval != null)
                    {
                        _btnUpdateInterval.Visibility = Visibility.Visible;
                    }
                    if (_btnShowAllData != null)
                    {
                        _btnShowAllData.Visibility = Visibility.Visible;
                    }
                    if (_dtpStartTime != null)
                    {
                        _dtpStartTime.Visibility = Visibility.Visible;
                    }
                    if (_dtpEndTime != null)
                    {
                        _dtpEndTime.Visibility = Visibility.Visible;
                    }
                    if (_lblFrom != null)
                    {
                        _lblFrom.Visibility = Visibility.Visible;
                    }
                    if (_lblTo != null)
                    {
                        _lblTo.Visibility = Visibility.Visible;
                    }
                    if (_btnPrint != null)
                    {
                        _btnPrint.Visibility = Visibility.Visible;
                    }
                    if (_btnPrinterSetup != null)
                    {
                        _btnPrinterSetup.Visibility = Visibility.Visible;
                    }
                    if (_btnPageSetup != null)
                    {
                        _btnPageSetup.Visibility = Visibility.Visible;
                    }
                    if (_btnShowMarkers != null)
                    {
                        _btnShowMarkers.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Collapsed also frees the controls' layout space, unlike Hidden.
                    if (_btnUpdateInterval != null)
                    {
                        _btnUpdateInterval.Visibility = Visibility.Collapsed;
                    }
                    if (_btnShowAllData != null)
                    {
                        _btnShowAllData.Visibility = Visibility.Collapsed;
                    }
                    if (_dtpStartTime != null)
                    {
                        _dtpStartTime.Visibility = Visibility.Collapsed;
                    }
                    if (_dtpEndTime != null)
                    {
                        _dtpEndTime.Visibility = Visibility.Collapsed;
                    }
                    if (_lblFrom != null)
                    {
                        _lblFrom.Visibility = Visibility.Collapsed;
                    }
                    if (_lblTo != null)
                    {
                        _lblTo.Visibility = Visibility.Collapsed;
                    }
                    if (_btnPrint != null)
                    {
                        _btnPrint.Visibility = Visibility.Collapsed;
                    }
                    if (_btnPrinterSetup != null)
                    {
                        _btnPrinterSetup.Visibility = Visibility.Collapsed;
                    }
                    if (_btnPageSetup != null)
                    {
                        _btnPageSetup.Visibility = Visibility.Collapsed;
                    }
                    if (_btnShowMarkers != null)
                    {
                        _btnShowMarkers.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if (_viewMode == ViewMode.VIEW_MODE_3D)
            {
                if (_btnUpdateInterval != null)
                {
                    _btnUpdateInterval.Visibility = Visibility.Visible;
                }
                if (_btnShowAllData != null)
                {
                    _btnShowAllData.Visibility = Visibility.Visible;
                }
                if (_dtpStartTime != null)
                {
                    _dtpStartTime.Visibility = Visibility.Visible;
                }
                if (_dtpEndTime != null)
                {
                    _dtpEndTime.Visibility = Visibility.Visible;
                }
                if (_lblFrom != null)
                {
                    _lblFrom.Visibility = Visibility.Visible;
                }
                if (_lblTo != null)
                {
                    _lblTo.Visibility = Visibility.Visible;
                }
                if (_btnPrint != null)
                {
                    _btnPrint.Visibility = Visibility.Collapsed;
                }
                if (_btnPrinterSetup != null)
                {
                    _btnPrinterSetup.Visibility = Visibility.Collapsed;
                }
                if (_btnPageSetup != null)
                {
                    _btnPageSetup.Visibility = Visibility.Collapsed;
                }
                if (_btnShowMarkers != null)
                {
                    _btnShowMarkers.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion

    }
}
