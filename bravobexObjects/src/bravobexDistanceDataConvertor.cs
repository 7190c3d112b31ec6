/*
 * Converts raw sensor readings into distance values with a fixed polynomial, A*(I^4 - F0^4)*1e-6 +
 * B*(I^2 - F0^2)*1e-3, where A, B and F0 are editable coefficients. The inputs come from sensors
 * linked to this converter's child data sources. getFilter adds their IDs to a caller's filter,
 * one getData overload picks their records out of an already loaded list, and the other overload
 * fetches them from the "sensors" section over the message bus. Both overloads pass the records to
 * convertData, which emits one converted record per input, tagged with this converter's own ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using telrara.Data;
using telrara.Objects;
using telrara.Buses;
using telrara.Executors;
using telrara.Info;

namespace bravobex.Objects
{
    public class bravobexDistanceDataConvertor : CDataConverterBase, IDataConvertor, IWarningZoneOwner
    {
        /// <summary>
        /// Coefficients A and B and the zero reading F0, all 0 by default, which makes every
        /// converted value 0 until they are set.
        /// </summary>
        double _a, _b, _zeroValue;

        public override void initialize()
        {
            base.initialize();

            // The script shown to the user is reassigned on every initialize and is read-only in
            // the grid. convertData does not parse it but hardcodes the same formula, so the two
            // must be changed together.
            _calculation_script = "A*((I^4)-(F0^4))*0,000001+B*((I^2)-(F0^2))*0,001";

            CStringProperty calculationScript = new CStringProperty("CalculationScript", this, "_calculation_script");
            calculationScript.Category = "Init";
            calculationScript.DisplayName = "CalculationScript";
            calculationScript.WidthEditField = 200;
            calculationScript.IsReadOnly = true;
            base.addProperty(calculationScript);

            // Coefficients become read-only when the file is locked. The zero value is displayed
            // as F0 to match the script.
            CDoubleProperty coeffA = new CDoubleProperty("A", this, "_a");
            coeffA.Category = "02_Coefficients";
            coeffA.DisplayName = "A";
            coeffA.IsReadOnlyIfFileLocked = true;
            base.addProperty(coeffA);

            CDoubleProperty coeffB = new CDoubleProperty("B", this, "_b");
            coeffB.Category = "02_Coefficients";
            coeffB.DisplayName = "B";
            coeffB.IsReadOnlyIfFileLocked = true;
            base.addProperty(coeffB);

            CDoubleProperty coeffZeroValue = new CDoubleProperty("ZeroValue", this, "_zeroValue");
            coeffZeroValue.Category = "02_Coefficients";
            coeffZeroValue.DisplayName = "F0";
            coeffZeroValue.IsReadOnlyIfFileLocked = true;
            base.addProperty(coeffZeroValue);
        }



        public override bool isCreatable()
        {
            return true;
        }
        public override string getDefaultName()
        {
            return LocalizerBus.getL("Distance");
        }

        /// <summary>
        /// Adds the data source ID of each linked object under this converter's child data sources
        /// to filter.SourceID and skips IDs already present, so shared sensors or repeated calls
        /// add each ID only once. A null filter, no children, or children without a linked object
        /// leave the filter unchanged.
        /// </summary>
        public void getFilter(IFindFilter filter)
        {
            if (filter == null)
                return;

            List<IDataSource> sources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(sources);

            if (sources.Count == 0)
                return;

            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].LinkedObject != null)
                {
                    string id = sources[i].LinkedObject.getDataSourceID();

                    if (!filter.SourceID.Contains(id))
                        filter.SourceID.Add(id);
                }
            }
        }

        /// <summary>
        /// Filters records that are already loaded, by source ID, instead of querying. Every child
        /// data source goes into linkOfThis whether linked or not, while ids holds only the linked
        /// ones. A record is kept only when its SourceID matches one of those ids.
        /// </summary>
        public void getData(List<IDataRecord> records, List<IDataRecord> sourceRecords)
        {
            List<IDataSource> sources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(sources);

            if (sources.Count == 0)
                return;

            List<IObject> linkOfThis = new List<IObject>();
            List<string> ids = new List<string>();

            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].LinkedObject != null)
                    ids.Add(sources[i].LinkedObject.getDataSourceID());

                linkOfThis.Add(sources[i]);
            }

            List<IDataRecord> rawData = new List<IDataRecord>();
            foreach (IDataRecord rec in sourceRecords)
            {
                if (ids.Contains(rec.SourceID))
                    rawData.Add(rec);
            }

            List<IDataRecord> newRecords = new List<IDataRecord>();
            convertData(rawData, newRecords, linkOfThis);

            // Converted records are appended to the caller's list, so what it already holds is
            // kept.
            records.AddRange(newRecords);
        }

        /// <summary>
        /// Works like the overload above but reads the records itself. Only StartDate and EndDate
        /// are taken from the caller's filter, and the source IDs are replaced by those of the
        /// linked sensors.
        /// </summary>
        public void getData(List<IDataRecord> records, IFindFilter filter)
        {
            List<IDataSource> sources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(sources);

            if (sources.Count == 0)
                return;

            List<IObject> linkOfThis = new List<IObject>();
            List<string> ids = new List<string>();

            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].LinkedObject != null)
                    ids.Add(sources[i].LinkedObject.getDataSourceID());

                linkOfThis.Add(sources[i]);
            }

            IFindFilter filterForIn = new CFindFilter();
            filterForIn.StartDate = filter.StartDate;
            filterForIn.EndDate = filter.EndDate;
            filterForIn.SectionID = "sensors";
            filterForIn.SourceID = ids;

            CQuery query = new CQuery((int)QueryCode.GET_RECORDS);
            query.setParameter("SectionId", "sensors");
            query.setParameter("Filter", filterForIn);
            MessageBus.sendQuery(query);

            // The bus is expected to fill DataRecords on the query. If the list comes back null,
            // convertData's null check means nothing is added.
            List<IDataRecord> recordsOfThis = query.getParameter<List<IDataRecord>>("DataRecords");

            List<IDataRecord> newRecords = new List<IDataRecord>();
            convertData(recordsOfThis, newRecords, linkOfThis);

            records.AddRange(newRecords);
        }

        /// <summary>
        /// Accepts untyped lists and returns without output if either one is not an
        /// IList&lt;IDataRecord&gt;. The objects argument is not read. Example: with A=1, B=1, F0=2
        /// and a reading of 4, the result is 1*(256-16)*1e-6 + 1*(16-4)*1e-3 = 0.00024 + 0.012 =
        /// 0.01224. A reading equal to F0 gives 0.
        /// </summary>
        public void convertData(object in_data, object out_data, List<IObject> objects)
        {
            IList<IDataRecord> input = in_data as IList<IDataRecord>;
            IList<IDataRecord> output = out_data as IList<IDataRecord>;

            if (input == null)
                return;

            if (output == null)
                return;


            foreach (IDataRecord inCurrentRec in input)
            {
                double value = inCurrentRec.Value;

                // Powers are written as repeated multiplication. The factors 1e-6 and 1e-3
                // correspond to the script's 0,000001 and 0,001.
                double newValue = (_a * (value * value * value * value - _zeroValue * _zeroValue * _zeroValue * _zeroValue) * (1e-6)) + (_b * (value * value - _zeroValue * _zeroValue) * (1e-3));

                IDataRecord outCurrentRec = new CDataRecord();
                // Each output record carries this converter's ID and the input's measure time, so
                // converted series are keyed by the converter, not by the sensor.
                outCurrentRec.SourceID = this.getDataSourceID();
                outCurrentRec.MeasureTime = inCurrentRec.MeasureTime;
                outCurrentRec.Value = newValue;

                output.Add(outCurrentRec);
            }
        }

        /// <summary>
        /// Takes the base script text and substitutes the coefficient values as text: F0 first,
        /// wrapped in parentheses, then A, then B. For A=2, B=3 and F0=10, those names become (10),
        /// 2 and 3. The numbers are formatted with the current culture by ToString.
        /// </summary>
        public override string getCalculationScriptWithChannels()
        {
            return base.getCalculationScriptWithChannels()
                       .Replace("F0", "(" + _zeroValue.ToString() + ")")
                       .Replace("A", _a.ToString())
                       .Replace("B", _b.ToString());
        }

        /// <summary>
        /// Explicit interface implementation that forwards QuantityName to the base class property.
        /// </summary>
        string IDataConvertor.QuantityName
        {
            get { return base.QuantityName; }
            set { base.QuantityName = value; }
        }
    }
}
