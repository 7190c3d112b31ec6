/*
 * Stores sections of data records as an XML document and reads them back. The root Data element
 * holds Section elements, each named by an attribute. Each Section holds DataRecord elements:
 * sourceId and tag attributes, RelativeTime and MeasureTime child elements, and a Quantity element
 * whose text is the value and whose name attribute is the parameter name. Besides full serialize
 * and deserialize, records can be appended to an existing document, with an option to skip records
 * already present. A document can also be searched by section, source and measure time. All
 * reading goes through loadDocument, and the overloads that take a progress callback forward to
 * the others without ever calling it.
 */
using telrara.Common;
using telrara.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Windows;

namespace telrara.Project
{
    //-------------------------------------
    // XML data serializer class
    //-------------------------------------
    public class XMLDataSerializer : DataSerializer
    {

        //-------------------------------------
        // Serialize
        //-------------------------------------
        public override void serialize(
            Dictionary<string, List<IDataRecord>> data,
            Stream stream, Action<int> progressCallback)
        {

            // The callback is dropped; no progress is reported.
            serialize(data, stream);

        }

        //-------------------------------------
        // Serialize
        //-------------------------------------
        public override void serialize(Dictionary<string, List<IDataRecord>> data,
            Stream stream)
        {

            // Returns without writing when the dictionary or the stream is null.
            if (data == null)
            {
                return;
            }

            if (stream == null)
            {
                return;
            }

            // The whole document is built in memory before anything is written to the stream.
            XDocument document = new XDocument();
            XElement rootElement = new XElement("Data");
            document.Add(rootElement);

            foreach (KeyValuePair<string, List<IDataRecord>> pair in data)
            {

                XElement section = new XElement("Section");
                rootElement.Add(section);
                XAttribute sectionName = new XAttribute("name", pair.Key);
                section.Add(sectionName);
                
                List<IDataRecord> datas = pair.Value;
                // Records are written in list order, so reading the file back keeps their order
                // within each section.
                for (int ti = 0; ti < datas.Count; ti++)
                {
                    XElement recordElement = serializeDataRecord(datas[ti]);
                    section.Add(recordElement);
                }

            }

            // Save writes the document once at the end, so an exception while building it leaves
            // the stream untouched.
            document.Save(stream);

        }

        //-------------------------------------
        // Serialize data record
        //-------------------------------------
        private XElement serializeDataRecord(IDataRecord record)
        {

            // Used by both serialize and appendData, so full saves and appended records share one
            // element shape.
            XElement recordElement = new XElement("DataRecord");

            // XAttribute throws ArgumentNullException on a null value, so SourceID, Tag and
            // ParameterName must not be null here.
            XAttribute sourceIDAttr = new XAttribute("sourceId", record.SourceID);
            recordElement.Add(sourceIDAttr);

            XAttribute tagAttr = new XAttribute("tag", record.Tag);
            recordElement.Add(tagAttr);

            XElement relTimeElement = new XElement("RelativeTime", record.RelativeTime.ToString());
            recordElement.Add(relTimeElement);

            // DateTime.ToString() with no format keeps only whole seconds, so the sub-second part
            // of MeasureTime is lost in the file. appendData's uniqueness test truncates to
            // seconds for this reason.
            XElement mTimeElement = new XElement("MeasureTime", record.MeasureTime.ToString());
            recordElement.Add(mTimeElement);

            string valueStr = record.Value.ToString();

            // The value is stored as element text and the parameter name as an attribute of the
            // same element.
            XElement valueElement = new XElement("Quantity", valueStr);

            XAttribute parameterNameAttr = new XAttribute(
                "name", record.ParameterName);
            valueElement.Add(parameterNameAttr);
            recordElement.Add(valueElement);

            return recordElement;

        }

        //-------------------------------------
        // Load document without DTD processing
        //-------------------------------------
        private static XDocument loadDocument(Stream stream)
        {

            // DOCTYPE declarations are skipped and, with no resolver, no external resource is
            // fetched; whitespace-only nodes are dropped while loading.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.IgnoreWhitespace = true;

            // Disposing the reader leaves the input stream open, since CloseInput is false by
            // default.
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                return XDocument.Load(reader);
            }

        }

        //-------------------------------------
        // Deserialize
        //-------------------------------------
        public override void deserialize(
            Dictionary<string, List<IDataRecord>> data,
            Stream stream, Action<int> progressCallback)
        {

            // The callback is dropped; no progress is reported.
            deserialize(data, stream);

        }

        //-------------------------------------
        // Deserialize
        //-------------------------------------
        public override void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream)
        {

            // Returns without reading when the dictionary or the stream is null.
            if (data == null)
            {
                return;
            }

            if (stream == null)
            {
                return;
            }

            XDocument document = loadDocument(stream);
            
            // The root element must be named exactly "Data"; any other root returns with the
            // dictionary unchanged.
            XElement rootElement = document.Element("Data");
            if (rootElement == null)
            {
                return;
            }

            IEnumerable<XElement> sectionElements = rootElement.Elements("Section");
            if (sectionElements == null)
            {
                return;
            }
            
            foreach (XElement sectionElement in sectionElements)
            {
                
                XAttribute nameAttr = sectionElement.Attribute("name");
                if (nameAttr == null)
                {
                    continue;
                }

                string sectionID = nameAttr.Value;
                if (string.IsNullOrWhiteSpace(sectionID))
                {
                    continue;
                }

                // A key already in the dictionary skips the whole section, so the earlier entry
                // wins and nothing is merged into it.
                if (data.ContainsKey(sectionID))
                {
                    continue;
                }
                List<IDataRecord> records = new List<IDataRecord>();

                IEnumerable<XElement> recordElements =
                    sectionElement.Elements("DataRecord");

                foreach (XElement recordElement in recordElements)
                {

                    // Record elements that deserializeRecord rejects are left out; the rest of the
                    // section is still loaded.
                    IDataRecord record = deserializeRecord(recordElement);
                    if (record != null)
                    {
                        records.Add(record);
                    }

                }
               
                data.Add(sectionID, records);

            }

        }

        //-------------------------------------
        // Deserialize data record from element
        //-------------------------------------
        private IDataRecord deserializeRecord(XElement recordElement)
        {

            // sourceId and RelativeTime are required and their absence yields null; tag and
            // MeasureTime are optional.
            IDataRecord record = new CDataRecord();

            XAttribute sourceIDAttr = recordElement.Attribute("sourceId");
            if (sourceIDAttr == null)
            {
                return null;
            }
            record.SourceID = sourceIDAttr.Value;

            XAttribute tagAttr = recordElement.Attribute("tag");
            if (tagAttr != null)
            {
                record.Tag = tagAttr.Value;
            }

            XElement relTimeElement = recordElement.Element("RelativeTime");
            if (relTimeElement == null)
            {
                return null;
            }
            double relTime;
            // The parse result is not checked here, so the record keeps whatever the call left in
            // relTime.
            CCommonFunctions.TryStrToDouble(relTimeElement.Value, out relTime);

            record.RelativeTime = relTime;

            XElement mTimeElement = recordElement.Element("MeasureTime");
            if (mTimeElement != null)
            {
                DateTime measureTime;
                // TryParse sets DateTime.MinValue when parsing fails; without the element,
                // MeasureTime keeps its default on the new record.
                DateTime.TryParse(mTimeElement.Value, out measureTime);
                record.MeasureTime = measureTime;
            }

            IEnumerable<XElement> valueElements = recordElement.Elements("Quantity");
            if (valueElements == null)
            {
                return null;
            }

            // Each named Quantity overwrites the previous one, so the last one wins. A record with
            // no named Quantity is still returned, with ParameterName and Value left unset.
            foreach (XElement valueElement in valueElements)
            {

                XAttribute parameterNameAttr = valueElement.Attribute("name");
                if (parameterNameAttr != null)
                {
                    record.ParameterName = parameterNameAttr.Value;
                    double value;
                    CCommonFunctions.TryStrToDouble(valueElement.Value, out value);
                    
                    record.Value = value;

                }

            }

            return record;

        }

        //-------------------------------------
        // Append to file
        //-------------------------------------
        public void appendData(Stream inputStream, Stream outputStream,
List<IDataRecord> data, IFindFilter filter, bool isCheckUnique)
        {

            // All four arguments are required, including the filter, even though only its
            // SectionID is used here.
            if (data == null)
            {
                return;
            }

            if (inputStream == null)
            {
                return;
            }

            if (outputStream == null)
            {
                return;
            }

            if (filter == null)
            {
                return;
            }

            // The input document is read in full, changed in memory and written whole to
            // outputStream.
            XDocument document = loadDocument(inputStream);

            XElement rootElement = document.Element("Data");
            if (rootElement == null)
            {
                return;
            }

            IEnumerable<XElement> sectionElements = rootElement.Elements("Section");
            if (sectionElements == null)
            {
                return;
            }

            foreach (XElement sectionElement in sectionElements)
            {

                XAttribute nameAttr = sectionElement.Attribute("name");
                if (nameAttr == null)
                {
                    continue;
                }

                string sectionID = nameAttr.Value;
                if (string.IsNullOrWhiteSpace(sectionID))
                {
                    continue;
                }

                // A blank filter SectionID matches every section, so then each record in data is
                // appended to every section.
                if (!string.IsNullOrWhiteSpace(filter.SectionID) && 
                    filter.SectionID != sectionID)
                {
                    continue;
                }

                for (int ti = 0; ti < data.Count; ti++)
                { 
                    
                    // A record is skipped when the section already holds one with the same
                    // sourceId and the same MeasureTime cut to whole seconds. For example,
                    // 12:00:05.750 loses its 0.750 s of ticks and matches the stored 12:00:05.
                    // Elements is read again on every pass, so repeats within data itself are
                    // caught too. Every existing record must have a sourceId and a MeasureTime
                    // that parses, or this throws.
                    if (isCheckUnique)
                    {
                        if (sectionElement.Elements("DataRecord").Any(
                            element => element.Attribute("sourceId").Value ==
                                data[ti].SourceID && DateTime.Parse(
                            element.Element("MeasureTime").Value) == data[ti].MeasureTime.AddTicks(
                                -(data[ti].MeasureTime.Ticks % TimeSpan.TicksPerSecond))))
                        {
                            continue;
                        }
                    }

                    // Records go to the end of the section after any existing ones.
                    XElement recordElement = serializeDataRecord(data[ti]);
                    sectionElement.Add(recordElement);

                }

            }

            // The whole document is written, including sections the filter skipped.
            document.Save(outputStream);

        }

        //-------------------------------------
        // Find records
        //-------------------------------------
        public void find(Stream stream, List<IDataRecord> data, IFindFilter filter)
        {

            // Returns without searching when the result list, the stream or the filter is null.
            if (data == null)
            {
                return;
            }

            if (stream == null)
            {
                return;
            }

            if (filter == null)
            {
                return;
            }

            XDocument document = loadDocument(stream);

            XElement rootElement = document.Element("Data");
            if (rootElement == null)
            {
                return;
            }

            IEnumerable<XElement> sectionElements = rootElement.Elements("Section");
            if (sectionElements == null)
            {
                return;
            }

            foreach (XElement sectionElement in sectionElements)
            {

                XAttribute nameAttr = sectionElement.Attribute("name");
                if (nameAttr == null)
                {
                    continue;
                }

                string sectionID = nameAttr.Value;
                if (string.IsNullOrWhiteSpace(sectionID))
                {
                    continue;
                }

                // A blank filter SectionID searches every section; otherwise only the section
                // whose name matches exactly.
                if (!string.IsNullOrWhiteSpace(filter.SectionID) && 
                    filter.SectionID != sectionID)
                {
                    continue;
                }

                IEnumerable<XElement> recordElements =
                    sectionElement.Elements("DataRecord");

                foreach (XElement recordElement in recordElements)
                {

                    // A null SourceID applies no source test; otherwise the record needs a
                    // sourceId that filter.SourceID.Contains accepts.
                    if (filter.SourceID != null)
                    {
                        XAttribute sourceIDAttr = recordElement.Attribute("sourceId");
                        if (sourceIDAttr == null || !filter.SourceID.Contains(sourceIDAttr.Value))
                        { 
                            continue;
                        }
                    }

                    // The time test runs only when a bound is narrower than the full DateTime
                    // range. Records without MeasureTime are then excluded, a value that fails to
                    // parse becomes MinValue, and both bounds are inclusive.
                    if (filter.StartDate > DateTime.MinValue || filter.EndDate < DateTime.MaxValue)
                    {
                        XElement measureTimeElement = recordElement.Element("MeasureTime");
                        if (measureTimeElement == null) { continue; }

                        DateTime measureTime;
                        DateTime.TryParse(measureTimeElement.Value, out measureTime);
                        if (measureTime < filter.StartDate || measureTime > filter.EndDate) { continue; }
                    }

                    // Matches are added to the caller's list after its existing contents, and
                    // nothing is cleared first.
                    IDataRecord record = deserializeRecord(recordElement);
                    if (record != null)
                    {
                        data.Add(record);
                    }

                }

            }

        }

    }

}
