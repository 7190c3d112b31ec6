/*
 * Exports a registrator's measurement structure as semicolon-separated lines and uploads them over
 * FTP as topology.bravobex. execute routes EXPORT_STRUCTURE_TO_FTP to the query overload. That
 * overload either takes the registrator given in the query or loops over every registrator in the
 * shared _model. The registrator overload builds the lines in memory: one per sensor, and one per
 * data convertor whose source is linked to one of those sensors. It then writes them as UTF-8 into
 * a MemoryStream, uploads it with FTPHelper, and reports success or the exception message on the
 * status bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
//---      
using telrara.Executors;
using telrara.Buses;
using telrara.Objects;
//---
using bravobex.Objects;
using bravobex.FTP;
//---
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace bravobex.Executors
{
    public class bravobexFTPExportExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            //---
            addOperationCode((int)bravobex.Info.BRAVOBEXQueryCode.EXPORT_STRUCTURE_TO_FTP);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null) return;
            int opCode = query.OperationCode;
            switch (opCode)
            {
                case (int)bravobex.Info.BRAVOBEXQueryCode.EXPORT_STRUCTURE_TO_FTP:
                    {
                        exportStructureToFtp(query);
                        break;
                    }
            }
        }

        /// <summary>
        /// Each line has eight fields ending in a semicolon: name, kind, channel, formula, then
        /// critical low, warning low, warning high and critical high limits, each left empty when
        /// its zone is disabled.
        /// </summary>
        private void exportStructureToFtp(IRegistrator registrator)
        {
            List<string> items = new List<string>();
            var sensors = new List<ISensor>();
            registrator.getAllChildsCast<ISensor>(sensors);
            foreach(ISensor sensor in sensors)
            {
                // Sensor lines use kind S and an empty formula field, e.g. sensor T1 on channel 3
                // with only a critical high limit of 90 gives "T1;S;3;;;;;90;"; numbers use the
                // current culture's ToString format.
                string line = sensor.getName()+";";
                //--- 
                //---
                line += "S;";
                //---
                line = line + sensor.ChannelNumber.ToString()+";";
                //---
                line += ";";//Формула расчета
                //---
                if (sensor.IsCriticalLowZoneEnabled)
                    line = line + sensor.CriticalLowValue.ToString()+";";
                else
                    line += ";";
                //---
                if (sensor.IsWarningLowZoneEnabled)
                    line = line + sensor.WarningLowValue.ToString() + ";";
                else
                    line += ";";
                //---
                if (sensor.IsWarningHighZoneEnabled)
                    line = line + sensor.WarningHighValue.ToString() + ";";
                else
                    line += ";";
                //---
                if (sensor.IsCriticalHighZoneEnabled)
                    line = line + sensor.CriticalHighValue.ToString() + ";";
                else
                    line += ";";
                //---
                items.Add(line);
            }
            //---
            foreach(IDataSource source in _model.getObjectsCast<IDataSource>())
            {
                // Only data sources linked to a sensor found by this registrator's search
                // contribute lines, so convertors of other registrators' sensors are left out.
                ISensor linkedSensor = source.LinkedObject as ISensor;
                if (linkedSensor == null) continue;
                if (sensors.Contains(linkedSensor))
                {
                    // A source without a convertor object adds no line.
                    IDataConvertor dataConvertor = source.getObjectCast<IDataConvertor>();
                    if (dataConvertor != null)
                    {
                        // Convertor lines use kind C, leave the channel field empty and put the
                        // calculation script with channels in the formula field, keeping the same
                        // limit columns as sensor lines.
                        string line = dataConvertor.getName()+";";
                        line += "C;";
                        line += ";";//Номер канала
                        line = line + dataConvertor.getCalculationScriptWithChannels() + ";";
                        if (dataConvertor.IsCriticalLowZoneEnabled)
                            line = line + dataConvertor.CriticalLowValue.ToString()+";";
                        else
                            line += ";";
                        if (dataConvertor.IsWarningLowZoneEnabled)
                            line = line + dataConvertor.WarningLowValue.ToString() + ";";
                        else
                            line += ";";
                        if (dataConvertor.IsWarningHighZoneEnabled)
                            line = line + dataConvertor.WarningHighValue.ToString() + ";";
                        else
                            line += ";";
                        if (dataConvertor.IsCriticalHighZoneEnabled)
                            line = line + dataConvertor.CriticalHighValue.ToString() + ";";
                        else
                            line += ";";
                        items.Add(line);
                    }
                }
            }
            //--- запись файлов
            string filename;
            FTPConnectionString ftpconnection;
            //---
            filename = "topology.bravobex";

            ftpconnection = new FTPConnectionString();

            // The file goes to the root directory of the registrator's IP address, logging in with
            // the registrator's FTP user name and password.
            ftpconnection.Url = "ftp://" + registrator.IPAddress + "/";
            ftpconnection.UserName = registrator.FTPUserName;
            ftpconnection.Password = registrator.FTPPass;
            string message = "";
            try
            {

                //----

                using (var ms = new MemoryStream())
                {
                    // With Encoding.UTF8, StreamWriter writes a UTF-8 byte order mark before the
                    // first line.
                    using (var writer = new StreamWriter(ms, Encoding.UTF8))
                    {
                        foreach (var item in items)
                        {
                            writer.WriteLine(item);
                        }
                        // Flushing pushes the buffered lines into the MemoryStream, and rewinding
                        // to 0 makes the upload read from the start instead of from the end.
                        writer.Flush();
                        ms.Position = 0;
                        //----
                        FTPHelper.uploadFile(ftpconnection.Url, ftpconnection.UserName, ftpconnection.Password, filename, ms);
                        message = registrator.getName()+". Сохранение файла топологии для ftp://"+registrator.IPAddress+" Файл "+filename+" сохранен.";
                        MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception from writing or uploading is shown on the status bar and not
                // rethrown; exceptions while the lines are being built above the try are not
                // caught here.
                message = registrator.getName() + ". Ошибка FTP: " + e.Message;
                MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
            }
        }

        /// <summary>
        /// A "Registrator" parameter limits the export to that one; without it every registrator in
        /// _model gets its own file upload.
        /// </summary>
        private void exportStructureToFtp(IQuery query)
        {
            IRegistrator registrator = query.getParameter<IRegistrator>("Registrator", null);
            if(registrator != null)
            {
                exportStructureToFtp(registrator);
                return;
            }
            //-----
            foreach (IRegistrator regr in _model.getObjectsCast<IRegistrator>())
            {
                exportStructureToFtp(regr);
            }
        }
    }
}
