/*
 * Shows a 3D model in a HelixToolkit viewport and keeps it in step with the message bus. Filter,
 * view-mode and settings messages redraw it at once. New data records only raise a flag, and a
 * 10-second timer turns that flag into a full redraw. Controls are bound by their type as the host
 * links them, and the time slider drives mesh recolouring through the base class. The save-camera
 * button copies the viewport camera into the model's first 3D model manager, and
 * setCameraByManager copies it back the other way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using HelixToolkit.Wpf;

using telrara;
using telrara.Objects;
using telrara.Buses;
using telrara.Controls;
using telrara.Data;
using telrara.Helpers;
using telrara.Views;
using bravobex.Info;
using bravobex.Objects;

namespace bravobex.Views
{
	public class bravobex3DView : bravobex3DViewBase
	{
		private Thread _progressThread;
		private InfinityProgressDialog _progressDialog;
		/// <summary>
		/// With System.Timers.Timer the Elapsed handler runs on a pool thread rather than the UI
		/// thread.
		/// </summary>
		private System.Timers.Timer _updateTimer;
		private ViewMode _viewMode;

		private Button _btnSaveCameraSettings;
		private Button _btnExportImage;
		private Slider _sldTime;
		private Label _lblTime;


		public override void initialize()
		{
			base.initialize();

			this.addComponentName("viewPort3d");
			this.addComponentName("btnSaveCamera");
			this.addComponentName("sldTime");
			this.addComponentName("lblTime");
			this.addComponentName("btnExportImage");

			MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.NEW_DATA_ADDED, onNewDataAdded);
			MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.DATA_FILTER_CHANGED, onDataFilterChanged);
			MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.VIEW_MODE_CHANGED, onViewModeChanged);
			MessageBus.subscribeToMessage((int)BRAVOBEXMessageCode.VIEW_3D_SETTINGS_CHANGED, onViewSettingsChanged);

			_updateTimer = new System.Timers.Timer();
			// The interval is in milliseconds, so pending new data is drawn at most about ten
			// seconds after it arrives.
			_updateTimer.Interval = 10000;
			_updateTimer.Elapsed += new ElapsedEventHandler(_updateTimer_Elapsed);
			_updateTimer.Enabled = true;
		}

		void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The flag is cleared before the redraw, so records that arrive during the update set
			// it again and are drawn on the next tick.
			if (_isNeedUpdate == true)
			{
				_isNeedUpdate = false;
				base.fullUpdate();
			}
		}

		private void onViewModeChanged(object args)
		{
			// args must be a boxed ViewMode. The mode is stored before the redraw and the
			// visibility update so that both see it.
			_viewMode = (ViewMode)args;
			base.fullUpdate();
			enableControls();
		}


		private void onViewSettingsChanged(object args)
		{
			base.fullUpdate();
		}


		private void onDataFilterChanged(object args)
		{
			IFindFilter filter = args as IFindFilter;
			if (filter == null)
				return;

			// Copies the filter's date range and scaling flags before the redraw.
			_minDate = filter.StartDate;
			_maxDate = filter.EndDate;
			_isAutoScaleX = filter.IsAutoScaleX;
			_isUserDefinedInterval = filter.IsUserDefinedInterval;
			this.fullUpdate();
		}


		private void onNewDataAdded(object args)
		{
			List<IDataRecord> records = args as List<IDataRecord>;
			if (records == null || records.Count == 0)
				return;

			// Only records whose SourceID belongs to an object linked to this view mark it dirty.
			// For example, in a batch of five records where the third is linked, the flag is set
			// and the loop stops at the third.
			var linkedUids = getLinkedObjectUids();
			for (int i = 0; i < records.Count; i++)
			{
				if (linkedUids.Contains(records[i].SourceID) == true)
				{
					_isNeedUpdate = true;
					break;
				}
			}
		}

		#region SHOW PROGRESS
		protected void ShowProgress()
		{
			_progressDialog = new InfinityProgressDialog();
			_progressDialog.setMessage("Загрузка 3D модели...");
			_progressDialog.Show();
		}

		protected void HideProgress()
		{
			// The null check lets HideProgress be called when no dialog is open, or twice in a
			// row.
			if (_progressDialog != null)
			{
				_progressDialog.Close();
				_progressDialog = null;
			}
		}
		#endregion

		public override void setCameraByManager(I3dModelManager mgr)
		{
			if (mgr == null)
				return;

			if (_viewPort == null)
				return;

			CameraController camera = _viewPort.CameraController;
			if (camera == null)
				return;

			// Copies all four camera vectors; setManagerCameraSettings copies them the other way.
			camera.CameraLookDirection = mgr.CameraLookDirection;
			camera.CameraPosition = mgr.CameraPosition;
			camera.CameraTarget = mgr.CameraTarget;
			camera.CameraUpDirection = mgr.CameraUpDirection;
		}


		public void setManagerCameraSettings(I3dModelManager mgr)
		{
			if (mgr == null)
				return;

			if (_viewPort == null)
				return;

			CameraController camera = _viewPort.CameraController;
			if (camera == null)
				return;
			mgr.CameraLookDirection = camera.CameraLookDirection;
			mgr.CameraPosition = camera.CameraPosition;
			mgr.CameraTarget = camera.CameraTarget;
			mgr.CameraUpDirection = camera.CameraUpDirection;
		}


		public override void linkWithControl(object control)
		{
			base.linkWithControl(control);

			if (control is Button)
			{
				// Buttons are told apart only by link order. The first becomes save-camera, the
				// second becomes export image, and any later button is not stored.
				if (_btnSaveCameraSettings == null)
				{
					_btnSaveCameraSettings = control as Button;
					_btnSaveCameraSettings.Click += new RoutedEventHandler(_btnSaveCameraSettings_Click);
				}
				else if (_btnExportImage == null)
				{
					_btnExportImage = control as Button;
					_btnExportImage.Click += new RoutedEventHandler(_btnExportImage_Click);
				}

			}
			else if (control is Slider)
			{
				// A later slider replaces the earlier one, and the time percent starts from the
				// slider's current value.
				_sldTime = control as Slider;
				_sldTime.ValueChanged += new RoutedPropertyChangedEventHandler<double>(_sldTime_ValueChanged);
				_timePercent = _sldTime.Value;
			}
			else if (control is Label)
			{
				_lblTime = control as Label;
			}
		}

		void _btnExportImage_Click(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
			dialog.Filter = "(*.jpg, *.png)|*.jpg;*.png";
			dialog.DefaultExt = ".png";
			// ShowDialog returns a nullable bool, and false means the dialog was cancelled.
			if (dialog.ShowDialog().Value == false)
				return;

			Viewport3DHelper.Export(_viewPort.Viewport, dialog.FileName);
		}

		void _sldTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Source data is recomputed for the new time before the mesh colours are updated.
			_timePercent = _sldTime.Value;
			base.updateSourceData();
			base.updateMeshColors();
		}

		void _btnSaveCameraSettings_Click(object sender, RoutedEventArgs e)
		{
			// Only the first I3dModelManager in the model receives the camera; nothing happens
			// when the model has none.
			I3dModelManager mgr = _model.getFirstObject<I3dModelManager>() as I3dModelManager;
			if (mgr == null)
				return;
			this.setManagerCameraSettings(mgr);
		}


		#region BASE OVERRIDES
		public override bool isCreatable()
		{
			return true;
		}
		
		private void onUpdateChartMessage(object args)
		{
			this.fullUpdate();
		}
		#endregion BASE OVERRIDES

		/// <summary>
		/// Camera, time and export controls are shown only in 3D mode; Hidden keeps
		/// their layout space.
		/// </summary>
		protected override void enableControls()
		{
			if (_viewMode == ViewMode.VIEW_MODE_3D)
			{
				// Each control may not be linked yet, hence the null checks.
				if (_btnSaveCameraSettings != null)
					_btnSaveCameraSettings.Visibility = Visibility.Visible;
				if (_sldTime != null)
					_sldTime.Visibility = Visibility.Visible;
				if (_lblTime != null)
					_lblTime.Visibility = Visibility.Visible;
				if (_btnExportImage != null)
					_btnExportImage.Visibility = Visibility.Visible;
			}
			else
			{
				if (_btnSaveCameraSettings != null)
					_btnSaveCameraSettings.Visibility = Visibility.Hidden;
				if (_sldTime != null)
					_sldTime.Visibility = Visibility.Hidden;
				if (_lblTime != null)
					_lblTime.Visibility = Visibility.Hidden;
				if (_btnExportImage != null)
					_btnExportImage.Visibility = Visibility.Hidden;
			}
		}

		protected override void updateWatchTime(DateTime watchTime)
		{
			if (_lblTime == null)
				return;

			// When called off the UI thread, the method re-queues itself on the label's dispatcher
			// with the same time and returns.
			if (_lblTime.Dispatcher.CheckAccess() == false)
			{
				_lblTime.Dispatcher.BeginInvoke(new Action<DateTime>(updateWatchTime), watchTime);
				return;
			}

			_lblTime.Content = watchTime.ToString();
		}
	}
}
