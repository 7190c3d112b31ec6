/*
 * Turns sensor readings into stress values in МПа with (I²−F0²)·4.062·0.001·E, where F0 is
 * ZeroValue and E is the MU coefficient, 0.027 by default. Linked child IDataSource objects supply
 * the source IDs. getFilter adds them to a caller's filter. The first getData takes records from a
 * list it is given, and the second fetches them with a GET_RECORDS query on "sensors". Both pass
 * the records to convertData, which writes one record per input under this converter's own source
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
    public class bravobexTensionDataConvertor : CDataConverterBase, IDataConvertor, IWarningZoneOwner
    {
        #region Fields
        private double _zeroValue;

        #endregion
        #region Variables

        /// <summary>
        /// The unit string is used only to build the quantity name at 502.
        /// </summary>
        private static string QUANTITY_UNIT = "МПа";

        #endregion

        #region CObject
        public override void initialize()
        {
            base.initialize();

            // convertData hard-codes this same formula at 645 and does not read this text, so both
            // must change together.
            _calculation_script = "(I^2-F0^2)*4.062*0.001*E";

            // Sets the quantity name directly on each initialize, giving "Напряжение, МПа".
            _quantityName = "Напряжение, " + QUANTITY_UNIT;

            this.addProperty(new CStringProperty("CalculationScript", this, "_calculation_script") { Category = "Init", DisplayName = "CalculationScript", WidthEditField = 200, IsReadOnly = true });
            this.addProperty(new CDoubleProperty("ZeroValue", this, "_zeroValue") { Category = "02_Coefficients", DisplayName = "F0", IsReadOnlyIfFileLocked = true });
            // Binds to _mu, which is declared at the end of the class with a default of 0.027.
            // Under the display name ElasticModulus it supplies E in both the formula and the
            // script text.
            this.addProperty(new CDoubleProperty("MU", this, "_mu") { Category = "02_Coefficients", DisplayName = "ElasticModulus", IsReadOnlyIfFileLocked = true });
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Tension");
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
        /// The filter is only extended, never cleared. A linked ID already present is not added
        /// again, and children without a link contribute nothing.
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
        /// Works only on records the caller supplies: those whose SourceID matches a linked child
        /// are converted and appended to records in their original order.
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
        /// Of the caller's filter, only StartDate and EndDate are used. The new filter restricts
        /// the query to the "sensors" section and this converter's linked IDs.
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

            // Read right after sendQuery returns. If the query sets no list, convertData gets null
            // and adds nothing.
            List<IDataRecord> sourceRecords = queryFindData.getParameter<List<IDataRecord>>("DataRecords");

            List<IDataRecord> recordsResult = new List<IDataRecord>();
            convertData(sourceRecords, recordsResult, objects);

            records.AddRange(recordsResult);
        }


        public void convertData(object in_data, object out_data, List<IObject> objects)
        {
            // Both lists arrive as object. A null or wrongly typed argument makes the method
            // return silently.
            IList<IDataRecord> recordsIn = in_data as IList<IDataRecord>;
            IList<IDataRecord> recordsOut = out_data as IList<IDataRecord>;

            if (recordsIn == null)
                return;

            if (recordsOut == null)
                return;

            foreach (IDataRecord record in recordsIn)
            {
                double value = record.Value;

                // Example: I = 1000, F0 = 900 and the default _mu = 0.027 give 190
                // 000·4.062·0.001·0.027 = 20.83806.
                double result = ((value * value) - (_zeroValue * _zeroValue)) * 4.062 * 0.001 * _mu;

                IDataRecord recordResult = new CDataRecord();
                // Outputs take this converter's ID and the input's MeasureTime, so all linked
                // sensors' results share one source ID.
                recordResult.SourceID = this.getDataSourceID();
                recordResult.MeasureTime = record.MeasureTime;
                recordResult.Value = result;

                recordsOut.Add(recordResult);
            }
        }

        public override string getCalculationScriptWithChannels()
        {
            // F0 is replaced first, in parentheses so a negative value stays grouped under ^2.
            // Then every capital E is replaced with _mu's text, formatted with the current
            // culture.
            return base.getCalculationScriptWithChannels().Replace("F0", "(" + _zeroValue.ToString() + ")").Replace("E", _mu.ToString());
        }
        #endregion

        /// <summary>
        /// Used as E both in convertData and in the script text at 658.
        /// </summary>
        private double _mu = 0.027;

    }
}
