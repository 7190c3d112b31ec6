/*
 * Turns sensor readings into deformation values with the fixed formula (I²−F0²)·4.062·0.001, where
 * F0 is the editable ZeroValue. The child IDataSource objects supply the source IDs. getFilter
 * adds those IDs to a caller's filter. The first getData picks matching records from a list it is
 * given, and the second fetches them with a GET_RECORDS query on the "sensors" section. Both hand
 * the records to convertData, which makes one output per input under this converter's own source
 * ID.
 */
#region Usings

using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using System;
using System.Collections.Generic;

#endregion

namespace bravobex.Objects
{
    public class bravobexDeformationDataConvertor : CDataConverterBase, IDataConvertor, IWarningZoneOwner
    {
        #region Fields
        private double _zeroValue;
        #endregion

        #region CObject
        public override void initialize()
        {
            base.initialize();

            // convertData does not read this text; it repeats the same formula in code at 261. If
            // the formula changes, both places must change together.
            _calculation_script = "(I^2-F0^2)*4.062*0.001";

            this.addProperty(new CStringProperty("CalculationScript", this, "_calculation_script") { Category = "Init", DisplayName = "CalculationScript", WidthEditField = 200, IsReadOnly = true });
            this.addProperty(new CDoubleProperty("ZeroValue", this, "_zeroValue") { Category = "02_Coefficients", DisplayName = "F0", IsReadOnlyIfFileLocked = true });
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Deformation");
        }

        #endregion

        #region IDataConvertor
        string IDataConvertor.QuantityName
        {
            get
            {
                return base.QuantityName;
            }
            set
            {
                base.QuantityName = value;
            }
        }

        /// <summary>
        /// Each linked source ID is added to filter.SourceID at most once. Sources with no linked
        /// object are skipped. A null filter, or a converter with no child sources, leaves the
        /// filter unchanged.
        /// </summary>
        public void getFilter(IFindFilter filter)
        {
            if (filter == null)
                return;

            List<IDataSource> datasources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(datasources);

            if (datasources.Count == 0)
                return;

            for (int i = 0; i < datasources.Count; i++)
            {
                if (datasources[i].LinkedObject != null)
                {
                    string sourceID = datasources[i].LinkedObject.getDataSourceID();

                    if (!filter.SourceID.Contains(sourceID))
                        filter.SourceID.Add(sourceID);
                }
            }
        }

        /// <summary>
        /// Keeps only the source records whose SourceID belongs to a linked child, converts them,
        /// and appends the results to records without clearing it. Output follows the order of
        /// sourceRecords. The scan runs over the records, so a duplicate entry in sourceIDs never
        /// adds a record twice.
        /// </summary>
        public void getData(List<IDataRecord> records, List<IDataRecord> sourceRecords)
        {
            List<IDataSource> datasources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(datasources);

            if (datasources.Count == 0)
                return;

            List<IObject> objects = new List<IObject>();
            List<string> sourceIDs = new List<string>();
            for (int i = 0; i < datasources.Count; i++)
            {
                if (datasources[i].LinkedObject != null)
                {
                    sourceIDs.Add(datasources[i].LinkedObject.getDataSourceID());
                }

                objects.Add(datasources[i] as IObject);
            }

            List<IDataRecord> sourceRecordsResult = new List<IDataRecord>();
            foreach (IDataRecord record in sourceRecords)
            {
                if (sourceIDs.Contains(record.SourceID))
                    sourceRecordsResult.Add(record);
            }

            List<IDataRecord> recordsResult = new List<IDataRecord>();
            convertData(sourceRecordsResult, recordsResult, objects);

            records.AddRange(recordsResult);
        }

        /// <summary>
        /// Only StartDate and EndDate come from the caller's filter. The section and the source IDs
        /// are replaced, so the query returns only this converter's linked sensors.
        /// </summary>
        public void getData(List<IDataRecord> records, IFindFilter filter)
        {
            List<IDataSource> datasources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(datasources);

            if (datasources.Count == 0)
                return;

            List<IObject> objects = new List<IObject>();
            List<string> sourceIDs = new List<string>();
            for (int i = 0; i < datasources.Count; i++)
            {
                if (datasources[i].LinkedObject != null)
                {
                    sourceIDs.Add(datasources[i].LinkedObject.getDataSourceID());
                }

                objects.Add(datasources[i] as IObject);
            }

            IFindFilter sourceFilter = new CFindFilter();
            sourceFilter.StartDate = filter.StartDate;
            sourceFilter.EndDate = filter.EndDate;
            sourceFilter.SectionID = "sensors";
            sourceFilter.SourceID = sourceIDs;

            CQuery queryFindData = new CQuery((int)telrara.Info.QueryCode.GET_RECORDS);
            queryFindData.setParameter("SectionId", "sensors");
            queryFindData.setParameter("Filter", sourceFilter);
            MessageBus.sendQuery(queryFindData);

            // The result is read right after sendQuery returns. If it comes back null, convertData
            // casts it to null and adds nothing.
            List<IDataRecord> sourceRecords = queryFindData.getParameter<List<IDataRecord>>("DataRecords");

            List<IDataRecord> recordsResult = new List<IDataRecord>();
            convertData(sourceRecords, recordsResult, objects);

            records.AddRange(recordsResult);
        }


        public void convertData(object in_data, object out_data, List<IObject> objects)
        {
            // Both lists are passed as object and cast with "as". A null argument, or one that is
            // not an IList<IDataRecord>, makes the method return without adding anything.
            IList<IDataRecord> recordsIn = in_data as IList<IDataRecord>;
            IList<IDataRecord> recordsOut = out_data as IList<IDataRecord>;

            if (recordsIn == null)
                return;

            if (recordsOut == null)
                return;

            foreach (IDataRecord record in recordsIn)
            {
                double value = record.Value;

                // Example: I = 1000 and F0 = 900 give (1 000 000 − 810 000)·4.062·0.001 = 771.78.
                double result = ((value * value) - (_zeroValue * _zeroValue)) * 4.062 * 0.001;

                IDataRecord recordResult = new CDataRecord();
                // Each output carries this converter's ID, not the sensor's. Readings from several
                // linked sensors therefore end up under one source, each keeping its original
                // MeasureTime.
                recordResult.SourceID = this.getDataSourceID();
                recordResult.MeasureTime = record.MeasureTime;
                recordResult.Value = result;

                recordsOut.Add(recordResult);
            }
        }

        public override string getCalculationScriptWithChannels()
        {
            // F0 is wrapped in parentheses so a negative value stays grouped under ^2. For
            // example, F0 = -5 turns "F0^2" into "(-5)^2". double.ToString formats with the
            // current culture.
            return base.getCalculationScriptWithChannels().Replace("F0", "(" + _zeroValue.ToString() + ")");
        }
        #endregion
    }
}
