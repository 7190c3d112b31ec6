/*
 * Writes sections of data records as line-based text and reads them back. Each section starts with
 * a "Section: " header line holding its key, followed by one line per record: source id, tag,
 * relative time, parameter name and value, each ended by ';'. Serialize counts all records first,
 * so it can report its progress as a percentage of records written. Deserialize reports progress
 * as the share of the stream read so far. The overloads without a callback forward to these with
 * null.
 */
using telrara.Common;
using telrara.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;

namespace telrara.Project
{
    //-------------------------------------
    // BRAVOBEX data serializer class
    //-------------------------------------
    public class BRAVOBEXDataSerializer : DataSerializer
    {

        //-------------------------------------
        // Serialize data
        //-------------------------------------
        public override void serialize(Dictionary<string,
            List<IDataRecord>> data, Stream stream)
        {
            serialize(data, stream, null);
        }

        //-------------------------------------
        // Serialize data with progress
        //-------------------------------------
        public override void serialize(Dictionary<string,
            List<IDataRecord>> data, Stream stream, Action<int> progressCallback)
        {

            // A null dictionary or stream returns at once and writes nothing.
            if (data == null) { return; }
            if (stream == null) { return; }

            // The writer is flushed but never disposed, so the caller's stream stays open after
            // serialize returns.
            StreamWriter sw = new StreamWriter(stream);

            // The first pass totals the records of every section, giving the denominator for the
            // percentage; null lists count as zero.
            int totalCount = 0;
            foreach (KeyValuePair<string, List<IDataRecord>> pair in data)
            {
                List<IDataRecord> lst = pair.Value;
                if (lst != null) { totalCount += lst.Count; }
            }
            
            int curCount = 0;
            int curPercent = 0;
            foreach (KeyValuePair<string, List<IDataRecord>> pair in data)
            {
                sw.WriteLine("Section: " + pair.Key);

                List<IDataRecord> records = pair.Value;
                // A null list still gets its header line, followed by no records.
                for (int ti=0; records != null && ti < records.Count; ti++) 
                { 
                    serializeDataRecord(sw, records[ti]);
                    curCount++;
                    
                    // For example, 3 of 200 records gives 1.5, which truncates to 1. When
                    // totalCount is 0 this body never runs, so there is no division by zero.
                    int percent = (int)((float)curCount / (float)totalCount * 100.0f);
                    // The callback fires only when the whole-number percent changes, so it is
                    // called at most about a hundred times whatever the record count.
                    if (progressCallback != null && percent != curPercent)
                    { 
                        progressCallback(percent);
                        curPercent = percent;
                    }

                    // The writer is flushed every 10000 records within a section, starting with
                    // the first record (ti 0), so buffered text doesn't build up on large
                    // sections.
                    if (ti % 10000 == 0)
                    {
                        sw.Flush();
                    }

                }

                // The flush at the end of each section leaves all written text in the stream
                // before the next header or the return.
                sw.Flush();

            }

        }

        //-------------------------------------
        // Serialize data record
        //-------------------------------------
        private void serializeDataRecord(StreamWriter writer, IDataRecord record)
        {
            
            // Fields are written unescaped, so a ';' inside the source id, tag or parameter name
            // shifts the fields when the line is read back. The trailing ';' leaves an empty sixth
            // piece after Split, which the reader ignores.
            StringBuilder sb = new StringBuilder();

            sb.Append(record.SourceID + ";");
            sb.Append(record.Tag + ";");

            sb.Append(record.RelativeTime.ToString() + ";");
            sb.Append(record.ParameterName + ";");
            
            string valueStr = record.Value.ToString();
            sb.Append(valueStr + ";");

            writer.WriteLine(sb.ToString());

        }

        //-------------------------------------
        // Deserialize data
        //-------------------------------------
        public override void deserialize(Dictionary<string,
            List<IDataRecord>> data, Stream stream)
        {
            deserialize(data, stream, null);
        }

        //-------------------------------------
        // Deserialize data with progress
        //-------------------------------------
        public override void deserialize(Dictionary<string,
            List<IDataRecord>> data, Stream stream, Action<int> progressCallback)
        {

            // A null dictionary or stream returns at once and reads nothing.
            if (data == null) { return; }
            if (stream == null) { return; }

            // The reader is not disposed, so the caller's stream stays open.
            StreamReader reader = new StreamReader(stream);
            // records stays null until a valid header is read, so record lines that come before
            // any header are parsed and then dropped at the null check below.
            string sessionID = "";
            List<IDataRecord> records = null;

            int curPercent = 0;

            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                
                if (string.IsNullOrWhiteSpace(line))
                { 
                    continue;
                }

                line = line.Trim();

                if (line.StartsWith("Section: "))
                {

                    // "Section: " is nine characters long, so "Section: A1" yields the key "A1".
                    sessionID = line.Substring(9);
                    if (string.IsNullOrWhiteSpace(sessionID))
                    {
                        // Skipping a blank header leaves records pointing at the previous
                        // section's list, so the lines that follow are added to that section.
                        continue;
                    }

                    records = new List<IDataRecord>();
                    // For a key that is already in the dictionary, the new list is not added, so
                    // its records are parsed into a list nobody holds and the existing entry stays
                    // unchanged.
                    if (!data.ContainsKey(sessionID))
                    {
                        data.Add(sessionID, records);
                    }

                }
                else
                {
                    
                    // For example, "S1;T;0.5;Temp;21.3;" splits into six pieces: the five fields
                    // read below and a trailing empty piece. Lines with fewer than five pieces are
                    // skipped.
                    string[] strs = line.Split(';');
                    if (strs.Length < 5) { continue; }
                
                    int ti = 0;
                    string sourceID = strs[ti++];
                    string tag = strs[ti++];

                    double relTime;
                    // A line whose time or value doesn't parse is skipped whole; no partly filled
                    // record is added.
                    if (!CCommonFunctions.TryStrToDouble(
                        strs[ti++], out relTime)) { continue; }

                    string parameterName = strs[ti++];

                    double value;
                    if (!CCommonFunctions.TryStrToDouble(strs[ti++], out value)) 
                    {
                        continue; 
                    }
                    
                    

                    IDataRecord record = new CDataRecord();

                    record.SourceID = sourceID;
                    record.Tag = tag;
                    record.RelativeTime = relTime;
                    
                    record.ParameterName = parameterName;
                    record.Value = value;

                    if (records != null)
                    {
                        records.Add(record);
                    }

                    // StreamReader reads ahead in buffers, so Position marks how much has been
                    // buffered, not the line just parsed, and the percentage moves in buffer-sized
                    // steps. Length requires a seekable stream.
                    long curPos = stream.Position;
                    long totalLen = stream.Length;

                    int percent = 0;
                    // An empty stream leaves percent at 0 rather than dividing by zero.
                    if (totalLen > 0) 
                    {
                        percent = (int)((float)curPos / (float)totalLen * 100.0f);
                    }

                    if (progressCallback != null && curPercent != percent)
                    {
                        progressCallback(percent);
                        curPercent = percent;
                    }

                }

            }

        }

    }

}
