/*
 * Writes the measurement records of a selected object tree to a semicolon-separated text file
 * encoded in code page 1251. execute hands the export operation to exportData, which takes the
 * file name and object from the query. exportFile collects the sensors and data convertors found
 * in that object and its children, and fetches sensor records with a find query on the message
 * bus. It then lets each convertor add to the same record list and writes one line per record
 * through serializeDataRecord, posting a status message for each line. Each record is matched to
 * the object that owns it by its source ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using telrara.Executors;
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using telrara.Utils;
using bravobex.Objects;
using bravobex.Adapters;
using IDataRecord = telrara.Data.IDataRecord;
using ISensor = bravobex.Objects.ISensor;

namespace bravobex.Executors
{
    public class bravobexExportBRAVOBEXDataExecutor : CExecutor
    {
        /// <summary>
        /// Operation code that initialize registers and execute handles; execute ignores any other
        /// code that reaches it.
        /// </summary>
        private const int ExportBRAVOBEXDataOperation = 4099;
        /// <summary>
        /// Query code sent on the message bus to look up stored records; the answer is read back
        /// from the same query object's DataRecords parameter.
        /// </summary>
        private const int FindQuery = 8;
        /// <summary>
        /// Message code used to post the progress text for each exported record.
        /// </summary>
        private const int UpdateStatusMessage = 12;

        /// <summary>
        /// инициализация исполнителя
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            
            //определяем обрабатываемые коды операций
            addOperationCode(ExportBRAVOBEXDataOperation);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// выполнение запроса
        /// </summary>
        /// <param name="query"></param>
        public override void execute(IQuery query)
        {
            if (query == null) return;

            int operationCode = query.OperationCode;

            switch (operationCode)
            {
                case ExportBRAVOBEXDataOperation: exportData(query); break;
            }
        }

        /// <summary>
        /// Экспорт данных
        /// </summary>
        /// <param name="query"></param>
        private void exportData(IQuery query)
        {
            // Both parameters are passed on unchecked; exportFile returns without writing anything
            // when the object is null or the name is blank.
            string fileName = query.getParameter<string>("FileName");

            IObject obj = query.getParameter<IObject>("CurrentObject");

            exportFile(obj, fileName);
        }

        /// <summary>
        /// экспортируем данные из текущего объекта в файл
        /// </summary>
        /// <param name="currentObject"></param>
        /// <param name="fileName"></param>
        private void exportFile(IObject currentObject, string fileName)
        {
            if (currentObject == null) return;
            if (string.IsNullOrWhiteSpace(fileName)) return;

            // Sensors are gathered from the descendants first, then from the object itself if it
            // is a sensor, so a single selected sensor still exports its own data.
            List<bravobex.Objects.ISensor> sensorList = new List<bravobex.Objects.ISensor>();
            currentObject.getAllChildsCast<bravobex.Objects.ISensor>(sensorList);
            if (currentObject is bravobex.Objects.ISensor) sensorList.Add(currentObject as bravobex.Objects.ISensor);

            List<bravobex.Objects.IDataConvertor> convertorList = new List<bravobex.Objects.IDataConvertor>();
            currentObject.getAllChildsCast<bravobex.Objects.IDataConvertor>(convertorList);
            if (currentObject is bravobex.Objects.IDataConvertor) convertorList.Add(currentObject as bravobex.Objects.IDataConvertor);

            // Maps a source ID to the sensor or convertor that owns it; Dictionary.Add throws if
            // two sensors report the same data source ID or a convertor ID is already present,
            // which ends the export before the file is created.
            Dictionary<string, telrara.Objects.IObject> sourceIDDict = new Dictionary<string, telrara.Objects.IObject>();

            List<string> sourceIDs = new List<string>();
            for (int i = 0; i < sensorList.Count; i++)
            {
                sourceIDs.Add(sensorList[i].getDataSourceID());
                sourceIDDict.Add(sensorList[i].getDataSourceID(), sensorList[i]);
            }

            List<IDataRecord> recordList = new List<IDataRecord>();

            // With no sensors no find query is sent, so recordList starts empty and only the
            // convertors can fill it.
            if (sensorList.Count > 0)
            {
                IFindFilter filter = new CFindFilter();
                filter.SectionID = "sensors";
                filter.SourceID = sourceIDs;

                telrara.Executors.CQuery dataQuery = new telrara.Executors.CQuery(FindQuery);

                dataQuery.setParameter("SectionId", "sensors");
                dataQuery.setParameter("Filter", filter);

                telrara.Buses.MessageBus.sendQuery(dataQuery);

                // The results are taken from dataQuery after sendQuery returns; a missing or null
                // DataRecords value leaves recordList empty.
                List<telrara.Data.IDataRecord> records = dataQuery.getParameter<List<telrara.Data.IDataRecord>>("DataRecords", null);

                if (records != null)
                {
                    recordList.AddRange(records);
                }
            }

            for (int i = 0; i < convertorList.Count; i++)
            {
                telrara.Data.IFindFilter filter = new telrara.Data.CFindFilter();
                filter.SectionID = "sensors";
                // Each convertor gets the shared recordList, so any records it appends are written
                // out with the sensor records; its ID is then registered so that those records
                // resolve to the convertor in serializeDataRecord.
                convertorList[i].getData(recordList,filter);
                sourceIDDict.Add(convertorList[i].getId(), convertorList[i]);
            }

            int count = recordList.Count;

            // FileMode.Create overwrites an existing file. The header lists seven columns, and
            // every row from serializeDataRecord fills the same seven fields, each ending in a
            // semicolon.
            using (System.IO.FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                StreamWriter writer = new StreamWriter(stream, Encoding.GetEncoding(1251));

                string header = "Дата;Время;ID регистратора;Версия ПО;Канал;Режим;Результат;";
                writer.WriteLine(header);

                for (int i = 0; i < recordList.Count; i++)
                {
                    IDataRecord dataRecord = recordList[i];

                    IObject currentRecordObject = null;

                    // A record whose SourceID matches no collected sensor or convertor gets a null
                    // owner, so serializeDataRecord writes no line for it, but it still counts
                    // toward the progress total.
                    if (sourceIDDict.ContainsKey(dataRecord.SourceID)) currentRecordObject = sourceIDDict[dataRecord.SourceID];

                    serializeDataRecord(writer, currentRecordObject, dataRecord);

                    // Progress uses the 1-based position: with 3 records the first line gives
                    // (1/3)*100 = 33.3, truncated to 33%, and the last gives 100%. The writer is
                    // flushed at i = 0, 10000, 20000 and so on.
                    int procent = (int)(((float)(i+1) / (float)count)*100);
                    if (i % 10000 == 0) writer.Flush();

                    string msg = "Экспорт данных в BRAVOBEX. " + procent.ToString() + "% (" + (i+1).ToString() + "/" + count.ToString() + ")";
                    telrara.Buses.MessageBus.sendMessage(UpdateStatusMessage, msg); 
                }

                // The writer itself is never disposed, so this final Flush is what pushes the last
                // buffered lines into the stream before the using block closes it.
                writer.Flush();
            }
        }

        /// <summary>
        /// Builds one line per record: date and time as two fields, then ID, firmware version,
        /// channel, quantity name and value. Nothing is written when the record or its owner is
        /// null, or when the owner is neither a sensor nor a convertor.
        /// </summary>
        private void serializeDataRecord(StreamWriter writer, IObject obj, IDataRecord record)
        {
            if (record == null) return;
            if (obj == null) return;


            if (obj is ISensor)
            {
                ISensor sensor = obj as ISensor;

                // The channel is zero-padded to two digits, so channel 3 becomes "03".
                string serialNumber = sensor.ChannelNumber.ToString("00");

                // A registrator found for the sensor supplies the serial number and firmware. Only
                // when there is none is a controller looked up, and its name then fills the ID
                // column.
                IRegistrator registrator = sensor.getObjectCast<IRegistrator>();

                IObjectControllerBase device = null;

                if (registrator == null)
                {
                    device = sensor.getObjectCast<IObjectControllerBase>();
                }

                string registratorId = "";
                string firmwareVersion = "";

                if (registrator != null)
                {
                    registratorId = registrator.SerialNumber;
                    firmwareVersion = registrator.FirmwareVersion;
                }
                else if (device != null)
                {
                    registratorId = device.getName();
                    firmwareVersion = device.FirmwareVersion;

                    // On the controller path only, channel 0 has the data source ID appended, so a
                    // source ID of "7" gives "007".
                    if (sensor.ChannelNumber == 0)
                    {
                        serialNumber += sensor.getDataSourceID();
                    }
                }

                // A blank ID is written as "000". This includes the case where neither a
                // registrator nor a controller is found, and the firmware column then stays empty.
                if (string.IsNullOrWhiteSpace(registratorId)) registratorId = "000";

                StringBuilder builder = new StringBuilder();
                // The format string itself contains the semicolon, which yields the separate date
                // and time columns.
                builder.Append(record.MeasureTime.ToString("dd.MM.yyyy;HH:mm:ss") + ";");
                builder.Append(registratorId + ";");
                builder.Append(firmwareVersion + ";");
                builder.Append(serialNumber + ";");
                builder.Append(sensor.QuantityName + ";");

                string curResult = record.Value.ToString();
                builder.Append(curResult + ";");

                writer.WriteLine(builder.ToString());
                    
            }
            else if (obj is IDataConvertor)
            {
                IDataConvertor convertor = obj as IDataConvertor;

                // Convertor rows put the convertor name in the ID column and "---" in the firmware
                // and channel columns, keeping the seven-field layout.
                StringBuilder builder = new StringBuilder();
                builder.Append(record.MeasureTime.ToString("dd.MM.yyyy;HH:mm:ss") + ";");
                builder.Append(convertor.getName() + ";");
                builder.Append("---;");
                builder.Append("---;");                
                builder.Append(convertor.QuantityName + ";");
                
                string curResult = record.Value.ToString();
                builder.Append(curResult + ";");

                writer.WriteLine(builder.ToString());
            }
        }
    }
}
