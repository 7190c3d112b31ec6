/*
 * Imports logger files over FTP and sets logger clocks. When the registrator manager's
 * IsAutoImportEnabled is set, a ten-second timer starts a background pass over all registrators
 * whose ImportPeriod has elapsed. Operation 4098 runs the same import for one given registrator or
 * for all of them, and 4104 uploads the current time to a registrator. For each registrator, the
 * DAT\yyyy\MM directory tree on the device is listed and files not older than LastMeasureTime are
 * downloaded to a temporary folder. They are then posted as operation 4097 for parsing, copied to
 * a backup folder if IsDublicateData is set, and the temporary folder is deleted. FTP errors are
 * shown on the status bar and skip only the affected level, so the pass continues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using bravobex.Objects;
using bravobex.FTP;

namespace bravobex.Executors
{
    public class bravobexImportDataFromFTPExecutor : telrara.Executors.CExecutor
    {
        /// <summary>
        /// Set at the start of importData() and cleared by onFinishImportCallback. Ticks that see
        /// it true return at once.
        /// </summary>
        bool _isFTPImportInProgress;

        System.Timers.Timer _importFTPData;

        /// <summary>
        /// Выполняет инициализацию.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(4098);
            // 4098 imports data; 4104 sets the registrator clock.
            addOperationCode(4104);

            _importFTPData = new System.Timers.Timer();
            // Fires every ten seconds. Per-registrator ImportPeriod decides which registrators are
            // actually fetched.
            _importFTPData.Interval = 10000;
            _importFTPData.Elapsed += new System.Timers.ElapsedEventHandler(_importFTPData_Elapsed);
            _importFTPData.Enabled = true;
        }

        /// <summary>
        /// Вызывается при наступлении события, когда счётчик достигает установленного интервала.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _importFTPData_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_isFTPImportInProgress)
                return;
            IRegistratorManager manager = _model.getFirstObject<IRegistratorManager>() as IRegistratorManager;
            if (manager == null)
                return;
            // Only the first manager's IsAutoImportEnabled gates the timer. Each registrator's own
            // manager supplies its ImportPeriod in importData().
            if (!manager.IsAutoImportEnabled)
                return;
            new Action(importData).BeginInvoke(new AsyncCallback(onFinishImportCallback), null);
        }

        /// <summary>
        /// Вызывается по завершению импорта данных.
        /// </summary>
        /// <param name="result"></param>
        void onFinishImportCallback(IAsyncResult result)
        {
            _isFTPImportInProgress = false;
        }

        /// <summary>
        /// Сообщает, можно ли создавать такой экземпляр.
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }


        /// <summary>
        /// Выполняет запрос.
        /// </summary>
        /// <param name="query"></param>
        public override void execute(telrara.Executors.IQuery query)
        {
            if (query == null)
                return;
            int operation_code = query.OperationCode;
            switch (operation_code)
            {
                case 4098:
                    importDataFTP(query);
                    break;

                case 4104:
                    // Runs in the background with no completion callback, so execute returns
                    // before the upload finishes.
                    new Action<telrara.Executors.IQuery>(setRegistratorTime).BeginInvoke(query, null, null);
                    break;
            }
        }

        /// <summary>
        /// Установка даты/времени регистратора.
        /// </summary>
        /// <param name="query"></param>
        void setRegistratorTime(telrara.Executors.IQuery query)
        {
            IRegistrator registrator = query.getParameter<IRegistrator>("Registrator", null);
            if (registrator == null)
                return;
            string message = registrator.getName() + ". Установка времени для ftp://" + registrator.IPAddress + "...";
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);

            FTPConnectionString csn = new FTPConnectionString();
            // The time file goes to the FTP root, whereas data is read from /DAT/.
            csn.Url = "ftp://" + registrator.IPAddress + "/";
            csn.UserName = registrator.FTPUserName;
            csn.Password = registrator.FTPPass;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (StreamWriter sw = new StreamWriter(ms))
                    {
                        // Writes local time as dd.MM.yyyy HH:mm:ss, for example 25.03.2024
                        // 14:05:00, followed by an empty line.
                        string line = DateTime.Now.ToString(@"dd.MM.yyyy HH:mm:ss");
                        sw.WriteLine(line);
                        sw.WriteLine();
                        // Flush moves the writer's buffered text into the MemoryStream, and
                        // resetting Position rewinds it so the upload can read the text from its
                        // start.
                        sw.Flush();
                        ms.Position = 0;
                        FTPHelper.uploadFile(csn.Url, csn.UserName, csn.Password, @"time.dat", ms);
                        message = registrator.getName() + ". Установка времени для ftp://" + registrator.IPAddress + " Файл time.dat сохранен.";
                        telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Upload failures are only reported; no retry is made.
                message = registrator.getName() + ". Ошибка FTP: " + ex.Message;
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
            }
        }

        /// <summary>
        /// Импорт данных по FTP.
        /// </summary>
        /// <param name="query"></param>
        void importDataFTP(telrara.Executors.IQuery query)
        {
            IRegistrator registrator = query.getParameter<IRegistrator>("Registrator", null);
            if (registrator != null)
            {
                // With a registrator given, the import runs synchronously and ignores both
                // ImportPeriod and the in-progress flag. Without one, the periodic pass over all
                // registrators runs in the background, as on a timer tick.
                importData(registrator);
            }
            else
            {
                new Action(importData).BeginInvoke(new AsyncCallback(onFinishImportCallback), null);
            }
        }

        /// <summary>
        /// Выполняет импорт данных по FTP.
        /// </summary>
        void importData()
        {
            _isFTPImportInProgress = true;
            List<IRegistrator> registrators = _model.getObjectsCast<IRegistrator>();
            for (int i = 0; i < registrators.Count; i++)
            {
                IRegistrator registrator = registrators[i];
                // Each registrator's ImportPeriod comes from its own manager. Registrators without
                // a manager are skipped.
                IRegistratorManager manager = registrator.getObjectCast<IRegistratorManager>();
                if (manager != null)
                {
                    // ImportPeriod is in seconds: with LastDataImportTime at 12:00:00 and
                    // ImportPeriod 300, fetching resumes from 12:05:00.
                    if (DateTime.Now >= registrator.LastDataImportTime.AddSeconds(manager.ImportPeriod))
                    {
                        importData(registrator);
                    }
                }
            }
        }

        /// <summary>
        /// Импорт данных регистратора registrator.
        /// </summary>
        /// <param name="registrator"></param>
        void importData(IRegistrator registrator)
        {
            if (registrator == null)
                return;
            string message;
            message = registrator.getName() + ". Получение списка файлов с ftp://" + registrator.IPAddress;
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR,  message);

            FTPConnectionString connection_string = new FTPConnectionString();
            // Data lives under /DAT/ on the device. Url is rewritten below for each year and month
            // level, while the user name and password stay the same.
            connection_string.Url = "ftp://" + registrator.IPAddress + "/DAT/";
            connection_string.UserName = registrator.FTPUserName;
            connection_string.Password = registrator.FTPPass;

            List<FTPLineResult> level1_files = null;

            try
            {
                // A listing failure is reported and leaves level1_files null. That ends this
                // registrator's import without updating LastDataImportTime.
                level1_files = FTPHelper.getDirectoryList(connection_string);
            }
            catch (Exception ex)
            {
                message = registrator.getName() + ". Ошибка FTP: " + ex.Message;
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
            }

            if (level1_files == null || level1_files.Count == 0)
                return;

            List<FTPLineResult> actulal_files = new List<FTPLineResult>();

            foreach (FTPLineResult level1 in level1_files)
            {
                int year;
                // Year folders: non-numeric names are ignored, and years before LastMeasureTime's
                // year are skipped.
                if (int.TryParse(level1.Name, out year))
                {
                    if (year < registrator.LastMeasureTime.Year)
                    {
                        continue;
                    }
                    List<FTPLineResult> level2_files = null;
                    try
                    {
                        connection_string.Url = "ftp://" + registrator.IPAddress + "/DAT/" + level1.Name + "/";
                        level2_files = FTPHelper.getDirectoryList(connection_string);
                    }
                    catch (Exception ex)
                    {
                        message = registrator.getName() + ". Ошибка FTP: " + ex.Message;
                        telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                    }
                    if (level2_files == null || level2_files.Count == 0)
                    {
                        continue;
                    }
                    foreach (var level2 in level2_files)
                    {
                        int month;
                        if (int.TryParse(level2.Name, out month))
                        {
                            // Months are skipped only within LastMeasureTime's own year.
                            if (year == registrator.LastMeasureTime.Year)
                            {
                                if (month < registrator.LastMeasureTime.Month)
                                    continue;
                            }

                            try
                            {
                                connection_string.Url = "ftp://" + registrator.IPAddress + "/DAT/" + level1.Name + "/" + level2.Name + "/";
                                // Files are filtered by the hour-level stamp in their names. With
                                // LastMeasureTime 2024-03-25 14:40, a file named 13250324... is
                                // skipped and one named 14250324... is kept.
                                List<FTPLineResult> files = FTPHelper.getFileList(connection_string);
                                foreach (var file in files)
                                {
                                    string file_name = file.Name;
                                    DateTime file_measureTime = extractDateTimeFromFileName(file_name);
                                    if (file_measureTime.Year < registrator.LastMeasureTime.Year)
                                    {
                                        continue;
                                    }
                                    if (file_measureTime.Year == registrator.LastMeasureTime.Year)
                                    {
                                        if (file_measureTime.Month < registrator.LastMeasureTime.Month)
                                        {
                                            continue;
                                        }
                                        if (file_measureTime.Month == registrator.LastMeasureTime.Month)
                                        {
                                            if (file_measureTime.Day < registrator.LastMeasureTime.Day)
                                                continue;
                                            if (file_measureTime.Day == registrator.LastMeasureTime.Day)
                                            {
                                                if (file_measureTime.Hour < registrator.LastMeasureTime.Hour)
                                                    continue;
                                            }
                                        }
                                    }
                                    actulal_files.Add(file);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while listing one month is reported, and the pass
                                // moves on to the next month.
                                message = registrator.getName() + ". Ошибка FTP: " + ex.Message;
                                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                            }
                        }
                    }
                }
            }
            if (actulal_files.Count == 0)
                return;
            
            // A new, uniquely named temporary folder is created for each import, so downloads from
            // different runs stay apart.
            string folder = System.IO.Path.GetTempPath() + "CSViewer_" + System.IO.Path.GetRandomFileName();
            try
            {
                System.IO.Directory.CreateDirectory(folder);

                importDataFiles(actulal_files, folder, connection_string, registrator);
            }
            catch (Exception ex)
            {
                message = registrator.getName() + ". Ошибка: " + ex.Message;
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
            }
            // Backup copying uses whatever files reached the temporary folder, even if some
            // downloads failed.
            if (registrator.IsDublicateData)
            {
                try
                {
                    dublicateData(registrator, folder);
                }
                catch (Exception ex)
                {
                    message = registrator.getName() + ". Ошибка: " + ex.Message;
                    telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                }
            }
            try
            {
                // The recursive delete removes the downloaded copies. A failure here is only
                // reported.
                System.IO.Directory.Delete(folder, true);
            }
            catch (Exception ex)
            {
                message = registrator.getName() + ". Ошибка: " + ex.Message;
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
            }

            // Set whenever candidate files were found, even if every download or the 4097 post
            // failed.
            registrator.LastDataImportTime = DateTime.Now;
        }

        /// <summary>
        /// Copies the downloaded .bravobex files into
        /// &lt;DublicateDataFolder&gt;\DAT\&lt;yyyy&gt;\&lt;MM&gt;\, the same layout used on the
        /// logger. The year and month come from the file name. Nothing is copied unless the backup
        /// folder already exists.
        /// </summary>
        void dublicateData(IRegistrator registrator, string folderName)
        {
            if (registrator == null)
                return;
            if (string.IsNullOrWhiteSpace(folderName))
                return;
            string[] fileNames = System.IO.Directory.GetFiles(folderName, "*.bravobex");
            if (fileNames.Length == 0)
                return;
            string dublicateFolder = registrator.DublicateDataFolder;
            if (string.IsNullOrWhiteSpace(dublicateFolder))
                return;
            if (!System.IO.Directory.Exists(dublicateFolder))
                return;
            string dublicateRoot = System.IO.Path.Combine(dublicateFolder, "DAT");
            if (!System.IO.Directory.Exists(dublicateRoot))
            {
                System.IO.Directory.CreateDirectory(dublicateRoot);
            }
            foreach (var fileName in fileNames)
            {
                string fn = System.IO.Path.GetFileName(fileName);
                // A name that does not parse gives DateTime.MinValue, so that file lands in
                // DAT\0001\01.
                DateTime fileTime = extractDateTimeFromFileName(fn);
                string fileYear = System.IO.Path.Combine(dublicateRoot, fileTime.Year.ToString(@"0000"));
                if (!System.IO.Directory.Exists(fileYear))
                {
                    System.IO.Directory.CreateDirectory(fileYear);
                }
                string fileMonth = System.IO.Path.Combine(fileYear, fileTime.Month.ToString(@"00"));
                if (!System.IO.Directory.Exists(fileMonth))
                {
                    System.IO.Directory.CreateDirectory(fileMonth);
                }
                string fileName2 = System.IO.Path.Combine(fileMonth, fn);
                try
                {
                    // Overwrites any existing copy. A failed copy is reported and the remaining
                    // files are still copied.
                    System.IO.File.Copy(fileName, fileName2, true);
                }
                catch (Exception ex)
                {
                    string message = registrator.getName() + ". Ошибка: " + ex.Message;
                    telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                }
            }
        }

        /// <summary>
        /// Same HHddMMyy parsing as the folder importer. Blank, short or non-matching names give
        /// DateTime.MinValue.
        /// </summary>
        DateTime extractDateTimeFromFileName(string fileName)
        {
            DateTime dt = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(fileName))
                return dt;
            if (fileName.Length < 8)
                return dt;
            DateTime.TryParseExact(fileName.Substring(0, 8), @"HHddMMyy", null, System.Globalization.DateTimeStyles.None, out dt);
            return dt;
        }

        /// <summary>
        /// Импортирует данные из указанных файлов.
        /// </summary>
        /// <param name="files"></param>
        /// <param name="folder"></param>
        void importDataFiles(List<FTPLineResult> files, string folder, FTPConnectionString connection_string, IRegistrator registrator)
        {
            if (files == null || files.Count == 0)
                return;
            if (string.IsNullOrWhiteSpace(folder))
                return;
            if (!System.IO.Directory.Exists(folder))
                return;
            List<string> fileNames = new List<string>();

            foreach (FTPLineResult file in files)
            {
                string url = file.Url;
                // The local file takes the name reported by the FTP listing.
                string destFileName = folder + @"\" + file.Name;
                string message;
                // Rejects listing names that would resolve outside the temporary folder, such as
                // ..\x.bravobex, or that contain their own subfolder.
                if (!isFileInFolder(folder, destFileName))
                {
                    message = registrator.getName() + ". Ошибка: недопустимое имя файла " + file.Name;
                    telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                    continue;
                }
                message = registrator.getName() + ". Загрузка файла " + url;
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);

                try
                {
                    // file.Size is passed as the total used for progress. A failed download is
                    // reported, and that file is left out of the 4097 query.
                    FTPHelper.downloadFile(url, connection_string.UserName, connection_string.Password, destFileName, file.Size, downloadFileCallback);
                }
                catch (Exception ex)
                {
                    message = registrator.getName() + ". Ошибка FTP: " + ex.Message;
                    telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
                    continue;
                }
                message = registrator.getName() + ". Загрузка файла завершена " + url;
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);

                fileNames.Add(destFileName);
            }
            if (fileNames.Count == 0)
                return;

            // Same query shape as the folder importer, so the executor registered for 4097 parses
            // these files. It also drops records not later than LastMeasureTime.
            telrara.Executors.CQuery q = new telrara.Executors.CQuery(4097);
            q.setParameter("Registrator", registrator);
            q.setParameter("FileNames", fileNames);
            q.setParameter("IsCheckMeasureTime", true);
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, q);
        }

        /// <summary>
        /// Returns true only when the full path's parent directory equals the folder, compared
        /// case-insensitively with trailing separators trimmed. For folder C:\Temp\CSViewer_x, the
        /// name C:\Temp\CSViewer_x\..\a.bravobex resolves to parent C:\Temp, so the result is
        /// false. Any path exception also returns false.
        /// </summary>
        bool isFileInFolder(string folder, string fileName)
        {
            try
            {
                string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string parent = Path.GetDirectoryName(Path.GetFullPath(fileName));
                return string.Equals(root, parent, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        void downloadFileCallback(string url, long readBytes, long totalBytes)
        {
            int percentages = 0;
            if (totalBytes > 0)
            {
                // 512 of 2048 bytes gives 25%. The value is capped at 100 in case more bytes
                // arrive than the listed size.
                percentages = (int)(((float)readBytes) / (float)totalBytes * 100.0);
            }
            if (percentages > 100)
                percentages = 100;
            string message;
            message = "Загрузка файла: " + url + "  " + percentages.ToString() + "% (" + readBytes.ToString() + "/" + totalBytes.ToString() + ")";
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
        }
    }
}
