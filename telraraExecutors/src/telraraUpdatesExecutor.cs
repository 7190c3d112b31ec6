/*
 * Checks a text file at url for a newer program version and, if the user agrees, downloads and
 * starts an installer. The file is read line by line until the first line starting with the
 * program short name; its semicolon-separated fields 1 to 3 give version, subversion and build. A
 * newer version that the user has not chosen to skip opens UpdatesDialog on the UI thread. The
 * download then runs on a delegate's asynchronous thread while the window is locked through the
 * long-operation queries. Its callback unlocks the window, starts the file saved in the temp
 * folder and closes the main window.
 */
using System;
using telrara.Buses;
using System.IO;
using telrara.Controls;
using System.Windows;
using telrara.Utils;

namespace telrara.Executors
{
    public class telraraUpdatesExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            addOperationCode(30);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if(query==null)
                return;

            // With no url the check ends before any network request is made.
            string url = query.getParameter<string>("url", "");
            if (string.IsNullOrWhiteSpace(url))
                return;

            string updatesUrl = query.getParameter<string>("UpdatesUrl", "");

            string shortName = ParameterBus.getParameter<string>("ProgramShortName");
            int ver = ParameterBus.getParameter<int>("ProgramVersion");
            int subver = ParameterBus.getParameter<int>("ProgramSubversion");
            int build = ParameterBus.getParameter<int>("ProgramBuild");

            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream());

                string line = "";
                int lineN = 0;
                int sver = 0;
                int ssubver = 0;
                int sbuild = 0;
                // line starts as an empty string so the loop runs at least once; it ends when
                // ReadLine returns null at the end of the stream.
                while (line != null)
                {
                    lineN++;
                    line = sr.ReadLine();
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    if (line.StartsWith(shortName))
                    {
                        // Example: for short name P, the line "P;2;5;10" gives server version 2,
                        // subversion 5 and build 10. Fields that fail to parse become 0, and a
                        // line with fewer than four fields stops the search with all three still
                        // 0, so no update is offered.
                        string[] versions = line.Split(';');
                        if (versions.Length < 4)
                            break; // Чтото не так в файле обновлений
                        int.TryParse(versions[1], out sver);
                        int.TryParse(versions[2], out ssubver);
                        int.TryParse(versions[3], out sbuild);
                        break;
                    }
                }

                // Compares version first, then subversion, then build. With a local 2.5.10, a
                // server 2.6.0 triggers an update while a server 2.5.9 does not.
                if (sver > ver || (sver==ver && ssubver > subver) || (sver==ver && ssubver==subver && sbuild> build))
                {
                    
                    // Formats the name as, for example, "P 2.06", with subversion padded to two
                    // digits. The build is not part of it, so skipping one name skips every build
                    // of that version and subversion.
                    string serverProgramName = string.Format("{0} {1}.{2:D2}", shortName, sver, ssubver);
                    string skipVersion = ConfigBus.getParameter<string>("SkipUpdatesVersion", "");
                    if (skipVersion == serverProgramName)
                        return; // Пропускаем данную версию

                    showNeedUpdateMessage(serverProgramName, updatesUrl);
                }

            }
            catch (Exception e)
            {
            }
        }

        private void showNeedUpdateMessage(string serverProgramName, string updatesUrl)
        {
            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow == null)
                return;
            // Reached from the query's thread, so the dialog call is moved onto the main window's
            // dispatcher first.
            if (!mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action<string, string>(showNeedUpdateMessage), serverProgramName, updatesUrl);
                return;
            }
            UpdatesDialog updatesDialog = new UpdatesDialog();
            updatesDialog.setVersion(serverProgramName);
            updatesDialog.ShowDialog();
            UpdatesDialog.UpdatesDialogResult res = updatesDialog.getDialogResult();
            if (res == UpdatesDialog.UpdatesDialogResult.REPEAT_LATER)
                return;// не надо скачивать обновления
            else if (res == UpdatesDialog.UpdatesDialogResult.SKIP_VERSION)
            {
                // запомнить выбор
                ConfigBus.setParameter("SkipUpdatesVersion", serverProgramName);
                return;
            }

            // The url is passed both as the download argument and as AsyncState, so the callback
            // can rebuild the same temp file path from it.
            new Action<string>(downloadUpdates).BeginInvoke(updatesUrl, new AsyncCallback(onDownloadFinished), updatesUrl);
            MessageBus.sendQuery((int)telrara.Info.QueryCode.SET_LONG_OPERATION_START);
        }

        private void onDownloadFinished(IAsyncResult result)
        {
            // Конец загрузки
            MessageBus.sendQuery((int)telrara.Info.QueryCode.SET_LONG_OPERATION_END);
            // AsyncState is the url given to BeginInvoke; the temp path below is derived from it
            // exactly as downloadUpdates derives its own.
            string fileName = result.AsyncState as string;
            if (string.IsNullOrWhiteSpace(fileName))
                return; // Файл не скачан

            string fullFileName = Path.GetTempPath() + Path.GetFileName(fileName);
            installUpdates(fullFileName);
        }

        private void downloadUpdates(string url)
        {
            // The file name is the last segment of the url, saved directly in the user's temp
            // folder.
            string fileName = Path.GetTempPath() + Path.GetFileName(url);
            try
            {
                System.Net.WebRequest updatesWebRequest = System.Net.WebRequest.Create(url);
                var webResponse = updatesWebRequest.GetResponse();
                Stream responseStream = webResponse.GetResponseStream();
                long fileSize = webResponse.ContentLength;

                using (FileStream outStream = new FileStream(fileName, FileMode.Create))
                {
                    int nBytesRead = 0;
                    long fileReaded = 0;
                    byte[] buffer = new byte[1024];

                    // Progress example: 512 of 2048 bytes read gives 25 percent. When the server
                    // sends no length, ContentLength is -1, and the percentage stays 0.
                    while ((nBytesRead = responseStream.Read(buffer, 0, 1024)) > 0)
                    {
                        outStream.Write(buffer, 0, nBytesRead);
                        fileReaded += nBytesRead;
                        int percent = 0;
                        if (fileSize > 0)
                            percent = (int)(((float)fileReaded / (float)fileSize) * 100);
                        updateProgress("DownloadingUpdates", percent);
                    }
                }
            }
            catch (Exception e)
            {
                // A failed download removes the partial file, so installUpdates later finds
                // nothing and shows FileNotFoundError instead of starting a broken file.
                File.Delete(fileName);
            }
        }

        private void installUpdates(string fileName)
        {
            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow == null)
                return;
            if (!mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action<string>(installUpdates), fileName);
                return;
            }

            if (!File.Exists(fileName))
            {
                MessageBox.Show(string.Format(LocalizerBus.getL("FileNotFoundError"), fileName));
                return;
            }
            // Starts the downloaded file through the shell and then closes the main window.
            System.Diagnostics.Process.Start(fileName);
            mainWindow.Close();
        }

        private void updateProgress(string title, int procent)
        {
            IProgressInfo progressInfo = new CProgressInfo();
            progressInfo.Title = LocalizerBus.getL(title);
            progressInfo.Message = LocalizerBus.getL(title);
            progressInfo.Procent = procent;
            // A progress message times out after 5 while the download is running and gets 0 once
            // it reaches 100 percent; the title and message use the same localized key.
            progressInfo.Timeout = 5;
            if (procent >= 100)
                progressInfo.Timeout = 0;

            MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS, progressInfo);
        }
    }
}
