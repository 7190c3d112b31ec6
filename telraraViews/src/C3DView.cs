/*
 * Hosts a HelixToolkit 3D viewport for a cursor-driven view: a control is linked once, and models
 * imported from files are shown in a scene rebuilt with a sun light and bounding box. Calls that
 * touch the viewport from another thread are re-queued on its dispatcher. update runs through
 * fullUpdate into the overridable updateScene, guarded against re-entry, while subclasses supply
 * mouse handling, per-object data, filters and chart settings.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using telrara.Objects;
using System.Collections.Generic;
using telrara.Data;
using System.Windows.Input;
using Chart;
using System.IO;
namespace telrara.Views
{
	public abstract class C3DView : CCursorView
	{
		protected HelixViewport3D _viewPort;
		protected BoundingBoxVisual3D _boundingBox;
		protected IObject _selectedObject;
		protected bool _isNeedUpdate;
		protected bool _isInUpdate;
		protected string _loadedModel = String.Empty;
		public override void initialize()
		{
			base.initialize();
		}
		protected virtual void enableControls()
		{
		}
		public override void linkWithControl(object control)
		{
			// Only the first linked control is kept, so the mouse handler is attached once.
			if (_viewPort == null)
			{
				_viewPort = control as HelixViewport3D;
				_viewPort.CameraController.CameraRotationMode = CameraRotationMode.Turnball;
				_viewPort.MouseDown += _viewPort_MouseDown;
			}
		}
		void _viewPort_MouseDown(object sender, MouseButtonEventArgs e)
		{
			onMouseDown(sender, e);
		}
		protected virtual void onMouseDown(object sender, MouseButtonEventArgs e)
		{
		}
		public void clearModel()
		{
			if (_viewPort == null) return;

			// Off the UI thread the call is queued with BeginInvoke and returns at once, so the
			// clear happens later.
			if (!_viewPort.Dispatcher.CheckAccess())
			{
				_viewPort.Dispatcher.BeginInvoke(new Action(clearModel));
				return;
			}
			// Clearing every child also drops the old bounding box, so a fresh box and the light
			// are added back each time.
			_viewPort.Children.Clear();
			SunLight sun = new SunLight();
			_viewPort.Children.Add(sun);
			_boundingBox = new BoundingBoxVisual3D();
			_viewPort.Children.Add(_boundingBox);
		}
		public virtual Model3D loadModelFromFile(string fileName)
		{
			if (String.IsNullOrWhiteSpace(fileName))
				return null;
			if (!File.Exists(fileName))
				return null;
			ModelImporter importer = new ModelImporter();
			Model3DGroup model =  importer.Load(fileName,null,false);
			// Set only after Load returns, so a failed import keeps the previous name.
			_loadedModel = fileName;

			return model;
		}
		public void showModel(Model3D model)
		{
			if (_viewPort == null)
				return;

			if (!_viewPort.Dispatcher.CheckAccess())
			{
				_viewPort.Dispatcher.BeginInvoke(new Action<Model3D>(showModel), model);
				return;
			}
			// Clearing first keeps one model on screen at a time; a null model leaves only the
			// light and box.
			clearModel();

			if (model == null)
			{
				return;
			}
			ModelVisual3D modelVisualuym= new ModelVisual3D();
			modelVisualuym.Content = model;
			_viewPort.Children.Add(modelVisualuym);
		}
		public void zoomExtents()
		{
			CameraHelper.ZoomExtents(_viewPort.Camera, _viewPort.Viewport, 100);
		}
		public override void update()
		{
			base.update();
			fullUpdate();
		}
		public override void onCursorChanged()
		{
			base.onCursorChanged();
		}
		public virtual void fullUpdate()
		{
			if (_viewPort == null) return;
			if (!_viewPort.Dispatcher.CheckAccess())
			{
				_viewPort.Dispatcher.BeginInvoke(new Action(fullUpdate));
				return;
			}
			// A call arriving while updateScene runs only sets _isNeedUpdate and does not start a
			// nested run.
			if (_isInUpdate)
			{
				_isNeedUpdate = true;
				return;
			}
			_isInUpdate = true;
			try
			{
				updateScene();
			}
			finally
			{
				// Reset in finally so an exception in updateScene does not block later updates.
				_isInUpdate = false;
			}
		}

		/// <summary>
		/// The update itself, run on the viewport's dispatcher by fullUpdate.
		/// </summary>
		protected virtual void updateScene()
		{
		}

		protected virtual void updateMinMaxTimeIndicators(DateTime minTime, DateTime maxTime)
		{
		}

		protected virtual void getDataForObject(IObject obj, List<IDataRecordSet> result)
		{
		}
		protected virtual void getFilterForObject(IObject obj, IFindFilter filter)
		{
		}
		protected virtual Chart.IChartSettings getSettingsForObject(IObject obj)
		{
			return null;
		}
		protected List<Chart.ISeriesDataPoint> convertToDataPoints(List<IDataRecord> records)
		{
			// One point per record, in the same order; an empty list gives an empty result.
			List<Chart.ISeriesDataPoint> res = new List<Chart.ISeriesDataPoint>(records.Count);
			for (int i = 0; i < records.Count; i++)
			{
				IDataRecord rec = records[i];
				Chart.ISeriesDataPoint dataPoint = new Chart.CSeriesDataPoint(rec.MeasureTime, rec.Value);
				res.Add(dataPoint);
			}
			return res;
		}
		public IObject SelectedObject
		{
			get { return _selectedObject; }
			set { _selectedObject = value; }
		}
	}
}
