/*
 * Base for 3D model views that tie the parts of a loaded model to sensor and convertor data and
 * show each part's latest record at a chosen moment. Each pass collects the objects linked from
 * the model manager's data-source parts and asks the message bus for their records between
 * _minDate and _maxDate. It places a watch time inside the span of the returned records and gives
 * each part the newest record at or before that time, and the meshes are recoloured only after
 * those records are set. Mouse hits and cursor changes select meshes and draw a bounding box
 * around the selected part's 3D model.
 */
using Chart;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Input;

using telrara.Objects;

using telrara;
using telrara.Views;
using telrara.Buses;
using telrara.Executors;
using telrara.Data;
using HelixToolkit.Wpf;


namespace bravobex.Views
{
    public abstract class bravobex3DViewBase : C3DView
    {
        /// <summary>
        /// Date bounds copied into every record filter built here; the defaults cover the whole
        /// DateTime range, so no date limit applies until a subclass narrows them.
        /// </summary>
        protected DateTime _minDate = DateTime.MinValue;
        protected DateTime _maxDate = DateTime.MaxValue;
        protected bool _isAutoScaleX = false;            // автомасштабирование по оси X
        protected bool _isUserDefinedInterval = false;   // задан диапазон графика пользователем

        /// <summary>
        /// When false, clicks select nothing and both the cursor and mouse handlers clear the
        /// bounding box.
        /// </summary>
        protected bool _isObjectSelectionEnabled = true; // включен ли выбор объектов
        /// <summary>
        /// Position of the watch time as a percentage of the span from the earliest to the latest
        /// record found; 0 gives the earliest and 100 the latest. The value is not clamped, so
        /// values outside 0–100 place the watch time outside that span.
        /// </summary>
        protected double _timePercent = 0;

        /// <summary>
        /// Returns the data-source IDs of all objects linked from the manager's data-source parts,
        /// sorted and without duplicates. The set is empty when there is no manager or no part has
        /// a link.
        /// </summary>
        protected ISet<String> getLinkedObjectUids()
        {
            var result = new SortedSet<String>();

            var model = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (model == null)
                return result;

            var listOfMeshes = new List<bravobex.Objects.IDataSource>();

            model.getAllChildsCast(listOfMeshes);

            for (int i = 0; i < listOfMeshes.Count; ++i)
            {
                var link = (IObject)listOfMeshes[i].LinkedObject;
                if (link != null)
                    result.Add(link.getDataSourceID());
            }
            
            return result;
        }

        /// <summary>
        /// Maps each data-source ID to the first linked object met with that ID. Later parts linked
        /// to an object with the same ID are skipped, so each source appears once.
        /// </summary>
        protected Dictionary<String, IObject> getLinkedObjects()
        {
            var result = new Dictionary<String, IObject>();

            var model = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (model == null)
                return result;

            var listOfMeshes = new List<bravobex.Objects.IDataSource>();

            model.getAllChildsCast(listOfMeshes);

            for (int i = 0; i < listOfMeshes.Count; ++i)
            {
                var link = (IObject)listOfMeshes[i].LinkedObject;
                if (link != null)
                {
                    var sourceID = link.getDataSourceID();

                    if (!result.ContainsKey(sourceID))
                        result.Add(sourceID, link);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Adds to the filter what is needed to fetch records for obj. Convertors fill the filter
        /// themselves, and sensors add their source ID. Groups recurse into their children, and
        /// data-source parts follow their linked object. The convertor test comes first, so an
        /// object that is both a convertor and a sensor is treated as a convertor. A null obj or an
        /// unknown type adds nothing.
        /// </summary>
        protected override void getFilterForObject(IObject obj, IFindFilter filter)
        {
            if (filter == null)
                return;

            if (obj is bravobex.Objects.IDataConvertor)
            {
                var convertor = obj as bravobex.Objects.IDataConvertor;
                getFilterForConvertor(convertor, filter);
            }
            else if (obj is bravobex.Objects.ISensor)
            {
                var device = obj as bravobex.Objects.ISensor;
                getFilterForSensor(device, filter);
            }
            else if (obj is CGroupObject)
            {
                foreach (IObject childObj in (obj as CGroupObject).getObjects())
                {
                    getFilterForObject(childObj, filter);    
                }
            }
            else if (obj is bravobex.Objects.IDataSource)
            {
                var dataSource = (obj as bravobex.Objects.IDataSource);
                getFilterForObject(dataSource.LinkedObject, filter);
            }
        }
        
        /// <summary>
        /// Same type dispatch as getFilterForObject, but appends one record set per convertor or
        /// sensor reached, including those reached through groups and data-source links.
        /// </summary>
        protected override void getDataForObject(IObject obj, List<IDataRecordSet> result)
        {
            if (result == null)
                return;

            if (obj is bravobex.Objects.IDataConvertor)
            {
                var convertor = obj as bravobex.Objects.IDataConvertor;
                getDataForConvertor(convertor, result);
            }
            else if (obj is bravobex.Objects.ISensor)
            {
                var device = obj as bravobex.Objects.ISensor;
                getDataForSensor(device, result);
            }
            else if (obj is CGroupObject)
            {
                foreach (IObject childObj in (obj as CGroupObject).getObjects())
                {
                    getDataForObject(childObj, result);    
                }
            }
            else if (obj is bravobex.Objects.IDataSource)
            {
                var dataSource = (obj as bravobex.Objects.IDataSource);
                getDataForObject(dataSource.LinkedObject, result);
            }
        }

        private void getFilterForConvertor(bravobex.Objects.IDataConvertor convertor, IFindFilter filter)
        {        
            if (convertor == null)
                return;

            if (filter == null)
                return;

            convertor.getFilter(filter);
        }
        
        /// <summary>
        /// Asks the convertor for its records inside _minDate.._maxDate. It wraps them in a record
        /// set that carries the convertor's ID and the convertor itself, then appends that set to
        /// data.
        /// </summary>
        private void getDataForConvertor(bravobex.Objects.IDataConvertor convertor, List<IDataRecordSet> data)
        {
            if (convertor == null)
                return;

            if (data == null)
                return;

            var filter = new CFindFilter();
            filter.StartDate = _minDate;
            filter.EndDate = _maxDate;

            var resultData = new List<IDataRecord>();
            convertor.getData(resultData, filter);

            IDataRecordSet currDataRecordSet = new CDataRecordSet();

            currDataRecordSet.DataRecords = resultData;
            currDataRecordSet.DataSourceUID = convertor.getDataSourceID();
            currDataRecordSet.DataSourceObject = convertor;

            CSeriesData currSeriesData = new CSeriesData();

            data.Add(currDataRecordSet);
        }

        private void getFilterForSensor(bravobex.Objects.ISensor device, IFindFilter filter)
        {        
            if (device == null)
                return;

            if (filter == null)
                return;

            // Requires filter.SourceID to be non-null. The Contains check keeps one entry per
            // sensor even when several parts link to the same sensor.
            var sourceID = device.getDataSourceID();
            if (!filter.SourceID.Contains(sourceID))
                filter.SourceID.Add(sourceID);
        }

        /// <summary>
        /// Sends a GET_RECORDS query for this sensor's section and ID within _minDate.._maxDate. It
        /// then reads the "DataRecords" parameter back from the same query object after sendQuery
        /// returns, so the result depends on a bus handler filling that parameter during the call.
        /// </summary>
        private void getDataForSensor(bravobex.Objects.ISensor device, List<IDataRecordSet> data)
        {     
            if (device == null)
                return;

            if (data == null)
                return;

            var sourceID = device.getDataSourceID();
            var query = new CQuery((int)telrara.Info.QueryCode.GET_RECORDS);
            query.setParameter("SectionId", "sensors");
            query.setParameter("SourceId", sourceID);
            query.setParameter("LinkedObject", device);

            var filter = new CFindFilter("sensors", sourceID);
            filter.StartDate = _minDate;
            filter.EndDate = _maxDate;

            query.setParameter("Filter", filter);
            
            MessageBus.sendQuery(query);

            var dataRecords = query.getParameter<List<IDataRecord>>("DataRecords");

            IDataRecordSet currDataRecordSet = new CDataRecordSet();

            currDataRecordSet.DataRecords = dataRecords;
            currDataRecordSet.DataSourceUID = device.getDataSourceID();
            currDataRecordSet.DataSourceObject = device;

            CSeriesData currSeriesData = new CSeriesData();

            data.Add(currDataRecordSet);
        }

        /// <summary>
        /// Fetches the records of every linked sensor in one query and finds their earliest and
        /// latest times. It derives the watch time from those and keeps the newest record per
        /// source that is not later than the watch time. Each data-source part then gets its
        /// LastDataRecord from that set, either directly for sensors or through its convertor.
        /// </summary>
        protected void updateSourceData()
        {
            var listOfSources = getLinkedObjects();            
                        
            // Для каждого датчика находим последнюю запись
            var findSensorsFilter = new CFindFilter();
            findSensorsFilter.SectionID = "sensors";
            findSensorsFilter.StartDate = _minDate;
            findSensorsFilter.EndDate = _maxDate;
            // A fresh list is needed because getFilterForSensor adds IDs to it with Contains/Add.
            findSensorsFilter.SourceID = new List<string>();

            foreach (var item in listOfSources)
                getFilterForObject(item.Value, findSensorsFilter);

            var findSensorsQuery = new CQuery((int)telrara.Info.QueryCode.GET_RECORDS);
            findSensorsQuery.setParameter("SectionId", "sensors");
            findSensorsQuery.setParameter("Filter", findSensorsFilter);
            MessageBus.sendQuery(findSensorsQuery);

            var listOfRecords = findSensorsQuery.getParameter<List<IDataRecord>>("DataRecords");

            var timePrevious = DateTime.MinValue;
            var timeNext = DateTime.MaxValue;

            // Despite the names, this loop leaves timeNext at the latest MeasureTime and
            // timePrevious at the earliest. The first record replaces the Max/Min sentinels. With
            // no records the sentinels remain.
            foreach (var item in listOfRecords)
            {
                if (item.MeasureTime > timeNext || timeNext == DateTime.MaxValue)
                    timeNext = item.MeasureTime;

                if (item.MeasureTime < timePrevious || timePrevious == DateTime.MinValue)
                    timePrevious = item.MeasureTime;
            }

            var findLastRecordsFilter = new CFindFilter();
            findLastRecordsFilter.StartDate = timePrevious;
            findLastRecordsFilter.EndDate = timeNext;

            // Broadcasts the earliest and latest record times found, as the filter's StartDate and
            // EndDate.
            MessageBus.sendMessage((int)bravobex.Info.BRAVOBEXMessageCode.MIN_MAX_INDICATOR_CHANGED, findLastRecordsFilter);

            var watchTime = DateTime.MaxValue; 

            try
            {
                // Example: records from 10:00:00 to 10:10:00 are 600 s apart, and with
                // _timePercent = 30 the watch time becomes 10:00:00 + 180 s = 10:03:00. If
                // AddSeconds falls outside the DateTime range, the exception is swallowed and
                // watchTime stays MaxValue, so no record is excluded by time.
                watchTime = timePrevious.AddSeconds(_timePercent / 100 * (timeNext - timePrevious).TotalSeconds);
            }
            catch (Exception)
            {

            }
            updateWatchTime(watchTime);

            // Keeps, per source ID, the record with the greatest MeasureTime not after watchTime.
            // On equal times the first record met is kept because the comparison is strict.
            var listOfGroups = new Dictionary<String, IDataRecord>();

            foreach (var item in listOfRecords)
            {
                if (item.MeasureTime > watchTime)
                    continue;

                var sourceID = item.SourceID;
                if (!listOfGroups.ContainsKey(sourceID))
                    listOfGroups.Add(sourceID, item);
                else
                {
                    var current = listOfGroups[sourceID];
                    if (current.MeasureTime < item.MeasureTime)
                        listOfGroups[sourceID] = item;
                }
            }

            var newListOfRecords = new List<IDataRecord>();
            foreach (var item in listOfGroups)
                newListOfRecords.Add(item.Value);

            var model = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (model == null)
                return;

            var dataSources = new List<bravobex.Objects.IDataSource>();

            model.getAllChildsCast(dataSources);

            // Every part with a linked object gets LastDataRecord reassigned. It is set to null
            // when no record matches or when the linked object is neither a convertor nor a
            // sensor.
            for (int i = 0; i < dataSources.Count; ++i)
            {
                var item = dataSources[i];
                if (item == null)
                    continue;

                if (item.LinkedObject == null)
                    continue;

                var linkedObject = item.LinkedObject;
                var sourceID = item.LinkedObject.getDataSourceID();

                IDataRecord record = null;
                
                // Если датчик является конвертором
                if (linkedObject is bravobex.Objects.IDataConvertor)
                {
                    var convertor = linkedObject as bravobex.Objects.IDataConvertor;
                    
                    var currentRecords = new List<IDataRecord>();
                    // The convertor receives the per-source records chosen above, not a date
                    // filter, and the last record it produces is taken as the part's current
                    // value.
                    convertor.getData(currentRecords, newListOfRecords);
                    record = currentRecords.LastOrDefault();
                }
                
                // Если датчик является датчиком
                else if (linkedObject is bravobex.Objects.ISensor)
                {
                    if (listOfGroups.ContainsKey(sourceID))
                        record = listOfGroups[sourceID];
                }

                item.LastDataRecord = record;
            }
        }

        /// <summary>
        /// When the manager's model file is not the one shown, or the manager (new after New or
        /// Open) has no model yet, loads and shows it and sets the camera from the manager (zooming to the model while no camera is stored); then
        /// refreshes the parts' records and colours.
        /// </summary>
        protected override void updateScene()
        {
            var manager = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (manager != null && (manager.ModelFileName != _loadedModel || manager.Current3DModel == null))
            {
                manager.Current3DModel = loadModelFromFile(manager.ModelFileName);
                showModel(manager.Current3DModel);
                // A NaN X in the stored camera position or look direction marks that no camera has
                // been saved, so the view zooms to fit the model instead.
                if (double.IsNaN(manager.CameraPosition.X) || double.IsNaN(manager.CameraLookDirection.X))
                    zoomExtents();
                else
                    setCameraByManager(manager);
            }
            updateSourceData();
            updateMeshColors();
        }

        /// <summary>
        /// Called by updateScene only after a model is loaded and when both stored camera vectors
        /// have a non-NaN X.
        /// </summary>
        public abstract void setCameraByManager(bravobex.Objects.I3dModelManager mgr);

        /// <summary>
        /// Hook that receives the watch time computed in updateSourceData before records are
        /// assigned. It does nothing here.
        /// </summary>
        protected virtual void updateWatchTime(DateTime watchTime)
        {
            return;
        }

        /// <summary>
        /// Asks the mesh of each data-source part that has a linked object to update its colour.
        /// Parts without a link keep their current colour.
        /// </summary>
        protected void updateMeshColors()
        {
            var model = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (model == null)
                return;

            var dataSources = new List<bravobex.Objects.IDataSource>();

            model.getAllChildsCast(dataSources);

             for (int i = 0; i < dataSources.Count; ++i)
            {
                var item = dataSources[i];
                if (item == null)
                    continue;

                if (item.LinkedObject == null)
                    continue;

                var mesh = item.getObjectCast<bravobex.Objects.I3DModelMesh>();
                if (mesh != null)
                    mesh.updateMeshColor();
            }
        }

        public override void onCursorChanged()
        {
            if (_boundingBox == null)
                return;

            var currCursorObject = getCurrentObject();
            // The && binds tighter than ||, so the box is cleared when the object is neither a
            // data-source part nor a mesh, or when selection is disabled.
            if (!(currCursorObject is bravobex.Objects.IDataSource) && !(currCursorObject is bravobex.Objects.I3DModelMesh) || !_isObjectSelectionEnabled)
            {
                _boundingBox.BoundingBox = Rect3D.Empty;
                return;
            }

            // The box shows the bounds of the mesh's 3D model. It is empty when the object yields
            // no mesh or the mesh has no model.
            var mesh = currCursorObject.getObjectCast<bravobex.Objects.I3DModelMesh>();
            var currModel = mesh != null ? (mesh as bravobex.Objects.I3DModelMesh).LinkedModel : null;

            _boundingBox.BoundingBox = currModel != null ? currModel.Bounds : Rect3D.Empty;
        }

        protected override void onMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isObjectSelectionEnabled)
            {
                if (_boundingBox != null)
                    _boundingBox.BoundingBox = Rect3D.Empty;
                
                return;
            }

            Model3D hitModel = null;

            var viewport = (HelixViewport3D)sender;
            if (viewport == null)
                return;

            // Only the first hit returned under the click position is used.
            var hitResult = viewport.Viewport.FindHits(e.GetPosition(viewport)).FirstOrDefault();

            if (hitResult != null)
                hitModel = hitResult.Model;     

            // A click on empty space clears the bounding box.
            if (_boundingBox != null && hitModel == null)
                _boundingBox.BoundingBox = Rect3D.Empty;

            if (hitModel == null)
                return;

            var model = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (model == null)
                return;

            bravobex.Objects.I3DModelMesh resultMesh = null;
                        
            var listOfMeshes = new List<bravobex.Objects.I3DModelMesh>();
            
            model.getAllChildsCast(listOfMeshes);

            // Matches the hit Model3D against each mesh's LinkedModel by reference and takes the
            // first match. If no mesh matches, the current object and the bounding box are left
            // unchanged.
            for (var i = 0; i < listOfMeshes.Count; ++i)
            {
                var currentMesh = listOfMeshes[i];
                
                if (currentMesh.LinkedModel == hitModel)
                {
                    resultMesh = currentMesh;
                    break;
                }
            }

            if (resultMesh != null)
                setCurrentObject(resultMesh);
        }
    }
}
