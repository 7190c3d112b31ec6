/*
 * Turns sensor readings into values of the quadratic A·I² + B·I + C, with A, B and C editable
 * unless the file is locked. Source IDs come from the child IDataSource objects. getFilter adds
 * them to a caller's filter. One getData overload selects matching records from a list it is
 * given, and the other fetches them with a GET_RECORDS query on the "sensors" section. convertData
 * computes one output record per input, stamps it with this converter's source ID, and the results
 * are appended to the caller's list.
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
    public class bravobexPolynomDataConvertor : CDataConverterBase, IDataConvertor, IWarningZoneOwner
    {
        #region Fields
        /// <summary>
        /// All three coefficients start at 0, so every converted value is 0 until they are edited.
        /// </summary>
        private double _a;
        private double _b;
        private double _c;

        #endregion

        #region CObject
        public override void initialize()
        {
            base.initialize();

            // convertData does not read this text; it repeats the polynomial in code at 451, so
            // the two must change together.
            _calculation_script = "A*I^2 + B*I + C";

            this.addProperty(new CStringProperty("CalculationScript", this, "_calculation_script") { Category = "Init", DisplayName = "CalculationScript", WidthEditField = 200, IsReadOnly = true });
            this.addProperty(new CDoubleProperty("A", this, "_a") { Category = "02_Coefficients", DisplayName = "A", IsReadOnlyIfFileLocked = true });
            this.addProperty(new CDoubleProperty("B", this, "_b") { Category = "02_Coefficients", DisplayName = "B", IsReadOnlyIfFileLocked = true });
            this.addProperty(new CDoubleProperty("C", this, "_c") { Category = "02_Coefficients", DisplayName = "C", IsReadOnlyIfFileLocked = true });
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Polynom");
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
        /// Sources without a linked object are skipped. The Contains check keeps each ID in
        /// filter.SourceID once, even if several children link to the same object.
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
        /// Appends to records without clearing it. Source records whose SourceID is not in the
        /// linked list are dropped before conversion, and the survivors keep the order of
        /// sourceRecords.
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
        /// A fresh filter is built, so only the caller's date range carries over. The section is
        /// fixed to "sensors" and the source IDs are those of the linked children.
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

            // Read right after sendQuery returns. A null result makes convertData add nothing.
            List<IDataRecord> sourceRecords = queryFindData.getParameter<List<IDataRecord>>("DataRecords");

            List<IDataRecord> recordsResult = new List<IDataRecord>();
            convertData(sourceRecords, recordsResult, objects);

            records.AddRange(recordsResult);
        }


        public void convertData(object in_data, object out_data, List<IObject> objects)
        {
            // The lists arrive as object. If either is null or not an IList<IDataRecord>, the call
            // returns without output.
            IList<IDataRecord> recordsIn = in_data as IList<IDataRecord>;
            IList<IDataRecord> recordsOut = out_data as IList<IDataRecord>;

            if (recordsIn == null)
                return;

            if (recordsOut == null)
                return;

            foreach (IDataRecord record in recordsIn)
            {
                double value = record.Value;

                // Example: A = 0.001, B = 2, C = 5 and I = 100 give 0.001·10 000 + 2·100 + 5 =
                // 215.
                double result = (_a * value * value) + (_b * value) + _c;

                IDataRecord recordResult = new CDataRecord();
                // The output takes this converter's ID, not the sensor's, and copies the measure
                // time. Records from different linked sensors are all converted with the same
                // coefficients.
                recordResult.SourceID = this.getDataSourceID();
                recordResult.MeasureTime = record.MeasureTime;
                recordResult.Value = result;

                recordsOut.Add(recordResult);
            }
        }

        public override string getCalculationScriptWithChannels()
        {
            // Replaces every capital A, then B, then C, in that order. For example, with A = 2, B
            // = 3 and C = 4, "A*I^2 + B*I + C" becomes "2*I^2 + 3*I + 4". Values are formatted
            // with double.ToString under the current culture.
            return base.getCalculationScriptWithChannels().Replace("A", _a.ToString()).Replace("B", _b.ToString()).Replace("C", _c.ToString());
        }
        #endregion
    }
}
