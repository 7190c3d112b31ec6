/*
 * Saves, saves-as and opens a project stored through CSQLiteDataStorage, and checks whether the
 * model has unsaved changes. updateRedirectionQueryTable maps four request codes onto this
 * executor's operation codes, and execute dispatches those codes to the handlers. Save and open
 * take a file name directly or from a file dialog. They then run the storage work on a delegate
 * started with BeginInvoke, wrapped in waiting-state queries and ended by a callback that
 * refreshes the recent-files list and the views. The ParameterBus values ProjectFileName,
 * ProjectName and IsModelChanged are the shared state that links these steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using telrara.Executors;
using telrara.Buses;
using telrara.Objects;
using telrara.Utils;
using telrara.Data;

namespace bravobex.Executors
{
    public class bravobexProjectRoutinsExecutor : CExecutor
    {
        /// <summary>
        /// Operation codes handled in execute. The request codes below map to them one to one: 13
        /// to 4100, 14 to 4101, 15 to 4102 and 21 to 4103.
        /// </summary>
        private const int SaveProjectOperation = 4100;
        private const int SaveAsProjectOperation = 4101;
        private const int OpenProjectOperation = 4102;
        private const int CheckModelChangesSavedOperation = 4103;

        private const int SaveProjectRequest = 13;
        private const int SaveAsProjectRequest = 14;
        private const int OpenProjectRequest = 15;
        private const int CheckModelChangesSavedRequest = 21;

        /// <summary>
        /// Query and message codes this executor only sends on the message bus; it handles none of
        /// them.
        /// </summary>
        private const int ResetModelQuery = 3;
        private const int ResetDataCacheQuery = 9;
        private const int ProjectOpenedQuery = 16;
        private const int SetConnectionStateQuery = 20;
        private const int ShowObjectPropertyDialogQuery = 25;
        private const int SetWaitingStateQuery = 28;
        private const int ResetWaitingStateQuery = 29;
        private const int ResetLastSavedTimeQuery = 31;

        private const int UpdateTreeViewMessage = 2;
        private const int ShowCurrentDiagramMessage = 8;
        private const int UpdateDataMessage = 9;
        private const int UpdateProgressMessage = 11;

        /// <summary>
        /// Number of recent-file slots read from the config bus, LastFileName1 to LastFileName5.
        /// </summary>
        private const int LastFileCount = 5;

        /// <summary>
        /// инициализация исполнителя
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            addOperationCode(SaveProjectOperation);
            addOperationCode(SaveAsProjectOperation);
            addOperationCode(OpenProjectOperation);
            addOperationCode(CheckModelChangesSavedOperation);
        }

        public override void updateRedirectionQueryTable(Dictionary<int, int> redirectionQueryTable)
        {
            // Each mapping replaces an earlier target for the same request code or is added if
            // absent, so calling this again leaves the same four entries.
            if (redirectionQueryTable == null) return;


            if (redirectionQueryTable.ContainsKey(SaveProjectRequest)) redirectionQueryTable[SaveProjectRequest] = SaveProjectOperation;
            else redirectionQueryTable.Add(SaveProjectRequest, SaveProjectOperation);

            if (redirectionQueryTable.ContainsKey(SaveAsProjectRequest)) redirectionQueryTable[SaveAsProjectRequest] = SaveAsProjectOperation;
            else redirectionQueryTable.Add(SaveAsProjectRequest, SaveAsProjectOperation);

            if (redirectionQueryTable.ContainsKey(OpenProjectRequest)) redirectionQueryTable[OpenProjectRequest] = OpenProjectOperation;
            else redirectionQueryTable.Add(OpenProjectRequest, OpenProjectOperation);


            if (redirectionQueryTable.ContainsKey(CheckModelChangesSavedRequest)) redirectionQueryTable[CheckModelChangesSavedRequest] = CheckModelChangesSavedOperation;
            else redirectionQueryTable.Add(CheckModelChangesSavedRequest, CheckModelChangesSavedOperation);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// выполнение запроса
        /// </summary>
        /// <param name="query"></param>
        public override void execute(telrara.Executors.IQuery query)
        {
            if (query == null) return;

            // Codes not registered in initialize fall through and are ignored.
            switch (query.OperationCode)
            {
                case SaveProjectOperation: saveProject(query); break;
                case SaveAsProjectOperation: saveAsProject(query); break;
                case OpenProjectOperation: openProject(query); break;
                case CheckModelChangesSavedOperation: checkModelChangesSaved(query); break;
            }
        }

        /// <summary>
        /// сохранить текущий проект
        /// </summary>
        /// <param name="query"></param>
        private void saveProject(IQuery query)
        {
            // An empty ProjectFileName means no file name is known, for example after a failed
            // open cleared it, so the user is asked for one through save-as.
            string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

            if(string.IsNullOrWhiteSpace(fileName))
            {
                saveAsProject(query);
                return;
            }

            // The storage work runs in the background and saveProjectAction catches its own
            // errors, so this catch only sees failures that happen while the work is being
            // started.
            try
            {
                saveProject(fileName);
            }
            catch(Exception e)
            {
                System.Windows.MessageBox.Show(LocalizerBus.getL("SaveProjectError") + ": " + e.Message);
                return;
            }
        }

        /// <summary>
        /// сохранить текущий проект как
        /// </summary>
        /// <param name="query"></param>
        private void saveAsProject(IQuery query)
        {
            // With extension "xml" the dialog gets DefaultExt ".xml" and Filter "(.xml)|*.xml".
            // The folder of the current project file, if any, is the starting directory.
            string fileExtension = ParameterBus.getParameter<string>("ProjectFileExtension", "xml");
            string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            string folderName = string.Empty;

            if (!string.IsNullOrWhiteSpace(fileName)) folderName = Path.GetDirectoryName(fileName);

            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.InitialDirectory = folderName;
            dialog.FileName = fileName;
            dialog.DefaultExt = "." + fileExtension;
            dialog.Filter = String.Format("(.{0})|*.{0}", fileExtension);

            bool? dialogResult = dialog.ShowDialog();

            // ShowDialog returns null or false when the dialog closes without confirmation;
            // IsOperationCancelled then tells a caller such as checkModelChangesSaved that nothing
            // will be saved.
            if (dialogResult != true)
            {
                query.setParameter("IsOperationCancelled", true);
            }

            if (dialogResult != true)
            {                
                return;
            }

            try
            {
                saveProject(dialog.FileName);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(LocalizerBus.getL("SaveProjectError") + ": " + e.Message);
                return;
            }
        }

        /// <summary>
        /// открыть проект
        /// </summary>
        /// <param name="query"></param>
        private void openProject(IQuery query)
        {
            // A FileName parameter on the query opens that file without a dialog. Cancelling the
            // dialog leaves the current project untouched, because the reset happens only in
            // openProject(string).
            string filename = query.getParameter<string>("FileName", string.Empty);

            if (string.IsNullOrWhiteSpace(filename))
            {
                string fileExtension = ParameterBus.getParameter<string>("ProjectFileExtension", "xml");
                string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
                string folderName = string.Empty;

                if (!string.IsNullOrWhiteSpace(fileName)) folderName = Path.GetDirectoryName(fileName);

                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.InitialDirectory = folderName;
                dialog.FileName = fileName;
                dialog.DefaultExt = "." + fileExtension;
                dialog.Filter = String.Format("(.{0})|*.{0}", fileExtension);

                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                filename = dialog.FileName;
            }
            
            try
            {
                openProject(filename);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(LocalizerBus.getL("OpenProjectError") + ": " + e.Message);
                return;
            }
        }


        /// <summary>
        /// сохранить
        /// </summary>
        /// <param name="fileName"></param>
        private void saveProject(string fileName)
        {
            // SetWaitingStateQuery is sent before the background save starts, and onSaveCallback
            // sends the matching ResetWaitingStateQuery when it ends.
            Action<string> saveAction = new Action<string>(saveProjectAction);

            MessageBus.sendQuery(SetWaitingStateQuery);

            // BeginInvoke returns at once, so the caller goes on before the file is written;
            // onSaveCallback runs on a thread-pool thread after saveProjectAction returns.
            saveAction.BeginInvoke(fileName, onSaveCallback, null);
        }

        /// <summary>
        /// обработка окончания сохранения
        /// </summary>
        /// <param name="result"></param>
        private void onSaveCallback(IAsyncResult result)
        {
            // saveProjectAction handles its own errors, so this runs after both success and
            // failure. After a failure ProjectFileName still holds the previous name, and that is
            // the name updateLastFileList records.
            MessageBus.sendQuery(ResetWaitingStateQuery);

            updateLastFileList();

            MessageBus.sendMessage(UpdateTreeViewMessage, null);
            MessageBus.sendMessage(UpdateDataMessage, null);
        }

        /// <summary>
        /// открыть
        /// </summary>
        /// <param name="fileName"></param>
        private void openProject(string fileName)
        {
            // The model, file name and data cache are cleared and the tree is refreshed before
            // loading. ProjectFileName is set again only after loadObjects succeeds, so after a
            // failed open the file name stays empty and the next save goes through save-as.
            MessageBus.sendQuery(ResetModelQuery);
            ParameterBus.setParameter("ProjectFileName", string.Empty);
            MessageBus.sendQuery(ResetDataCacheQuery);
            MessageBus.sendMessage(UpdateTreeViewMessage, null);

            Action<string> openAction = new Action<string>(openProjectAction);

            MessageBus.sendQuery(SetWaitingStateQuery);

            openAction.BeginInvoke(fileName, onOpenCallback, null);
        }

        /// <summary>
        /// обработка окончания открытия проекта
        /// </summary>
        private void onOpenCallback(IAsyncResult result)
        {
            // This runs even when loading failed, because openProjectAction catches its own
            // errors; the recent-files list then changes only if a file name was set.
            MessageBus.sendQuery(ResetWaitingStateQuery);

            updateLastFileList();

            MessageBus.sendMessage(ShowCurrentDiagramMessage, null);
            MessageBus.sendQuery(ShowObjectPropertyDialogQuery);
            MessageBus.sendMessage(UpdateTreeViewMessage, null);

            System.GC.Collect();
        }


        /// <summary>
        /// действие сохранения проекта
        /// </summary>
        /// <param name="fileName"></param>
        private void saveProjectAction(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName)) return;

            // The database file is created inside the try block, so a failure in createProjectDB
            // reaches the message box below.
            try
            {
                CSQLiteDataStorage storage = new CSQLiteDataStorage();
                storage.createProjectDB(fileName);
                storage.DBFileName = fileName;

                updateProgress("SavingProject", 0);

                // All model objects are first written into the new file. After that, if the
                // project was last saved under a different file, moveData receives that earlier
                // file name, which is the save-as case.
                List<IObject> objects = _model.getAllObjects();

                storage.saveObjects(objects);

                string currentDBFileName = ParameterBus.getParameter<string>("ProjectFileName");
                if(!string.IsNullOrWhiteSpace(currentDBFileName) && (currentDBFileName != fileName))
                {
                    storage.moveData(currentDBFileName);
                }
                
                // The new name is recorded only after the objects are saved, so an exception above
                // keeps the previous ProjectFileName and leaves IsModelChanged as it was.
                ParameterBus.setParameter("ProjectFileName", fileName);
                
                telrara.Buses.MessageBus.sendQuery(new CQuery(ResetLastSavedTimeQuery));

                getProjectInfo();
                
                System.GC.Collect();

                ParameterBus.setParameter("ProjectName", fileName);
                ParameterBus.setParameter("IsModelChanged", false);


                updateProgress("SavingProject", 100);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(LocalizerBus.getL("SaveProjectError") + ": " + e.Message);
                return;
            }
        }

        /// <summary>
        /// обработка прогресса сохранения графических объектов
        /// </summary>
        /// <param name="progress"></param>
        private void onSaveObjectsProgress(int progress)
        {
            // The three save handlers map each stage's 0–100 into a band of the overall bar:
            // objects 0–20, data 20–80 and resources 80–100. For example, data progress 50 gives
            // 20 + 50*0.6 = 50.
            updateProgress("SavingProject", (int)(progress * 0.2));
        }

        /// <summary>
        /// обработка прогресса сохранения данных
        /// </summary>
        /// <param name="progress"></param>
        private void onSaveDataProgress(int progress)
        {
            updateProgress("SavingProject", (int)(20 + progress * 0.6));
        }

        private void onSaveResourcesProgress(int progress)
        {
            // Resource progress 100 gives 80 + 20 = 100, the end of the bar.
            updateProgress("SavingProject", (int)(80 + progress * 0.2));
        }

        private void saveResources()
        {
        }

        /// <summary>
        /// Запрос на открытие
        /// </summary>
        /// <param name="fileName"></param>
        private void openProjectAction(string fileName)
        {
            // ProjectFileName and ProjectName are set only after loadObjects returns without
            // throwing. IsModelChanged is cleared last, so the freshly loaded model counts as
            // saved.
            if (string.IsNullOrWhiteSpace(fileName)) return;

            try
            {
                updateProgress("LoadingProject", 0);
                
                CSQLiteDataStorage storage = new CSQLiteDataStorage();
                storage.DBFileName = fileName;

                Dictionary<string, string> projectInfo = new Dictionary<string,string>();
                
                storage.loadObjects();

                MessageBus.sendQuery(ProjectOpenedQuery);

                ParameterBus.setParameter("ProjectFileName", fileName);
                ParameterBus.setParameter("ProjectName", fileName);

                MessageBus.sendQuery(SetConnectionStateQuery);

                ParameterBus.setParameter("IsModelChanged", false);

                updateProgress("LoadingProject", 100);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(LocalizerBus.getL("OpenProjectError") + ": " + e.Message);
                return;
            }
        }

        private void onLoadObjectsProgress(int progress)
        {
            // Loading splits the bar into objects 0–30 and data 30–100; data progress 50 gives 30
            // + 35 = 65.
            updateProgress("LoadingProject", (int)(progress*0.3));
        }

        private void onLoadDataProgress(int progress)
        {
            updateProgress("LoadingProject", (int)(30 + progress*0.7));
        }

        /// <summary>
        /// проверка сохранены ли изменения в модели. если нет то сохраняем проект перед закрытием
        /// </summary>
        /// <param name="query"></param>
        private void checkModelChangesSaved(IQuery query)
        {
            // A missing IsModelChanged counts as changed, so the user is asked. Yes saves, No goes
            // on without saving and Cancel aborts, and the outcome is returned in
            // IsOperationCancelled.
            bool isModelChanged = ParameterBus.getParameter<bool>("IsModelChanged", true);
            bool cancel = false;

            if (isModelChanged)
            {
                System.Windows.MessageBoxResult res = System.Windows.MessageBox.Show(LocalizerBus.getL("ProjectWasChanged"), LocalizerBus.getL("SaveChanges"), System.Windows.MessageBoxButton.YesNoCancel);

                if (res == System.Windows.MessageBoxResult.Yes)
                {
                    // SaveProjectRequest is the code that updateRedirectionQueryTable maps to
                    // SaveProjectOperation. With no file name this shows the save-as dialog, whose
                    // cancel flag is read back here. Because writing goes on in the background,
                    // WaitSaveFinished tells the caller that the save may still be running.
                    CQuery saveQuery = new CQuery(SaveProjectRequest);
                    MessageBus.sendQuery(saveQuery);

                    cancel = saveQuery.getParameter<bool>("IsOperationCancelled", false);
                    
                    query.setParameter("WaitSaveFinished", true);
                }
                else if (res == System.Windows.MessageBoxResult.Cancel)
                {
                    cancel = true;
                }
            }
            
            query.setParameter("IsOperationCancelled", cancel);
        }

        /// <summary>
        /// обновить список последних фалов
        /// </summary>
        private void updateLastFileList()
        {
            // Puts the current project at the front of the recent list. Example: current b.xml
            // with stored entries a, B.XML, c and two blanks gives the list b.xml, a, c, written
            // to LastFileName1 to 3. The case-insensitive comparison drops B.XML, and blanks are
            // skipped.
            string projectFileName = ParameterBus.getParameter("ProjectFileName", string.Empty);

            if (string.IsNullOrWhiteSpace(projectFileName)) return;
            
            List<string> lastFilesList = new List<string>();
            lastFilesList.Add(projectFileName);

            for (int i = 1; i <= LastFileCount; i++)
            {
                string fileName = ConfigBus.getParameter("LastFileName" + i.ToString(), string.Empty);

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    if (!fileName.Equals(projectFileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        lastFilesList.Add(fileName);
                    }
                }
            }

            for (int i = 0; i < lastFilesList.Count; i++)
            {
                string fileName = lastFilesList[i];
                // Only as many slots as the list has entries are written; later slots keep their
                // previous values.
                ConfigBus.setParameter("LastFileName" + (i+1).ToString(), fileName);
            }
        }


        /// <summary>
        /// обновить прогресс
        /// </summary>
        private void updateProgress(string title, int procent)
        {
            IProgressInfo progressInfo = new CProgressInfo();
            // Title and Message both carry the same localized text for the given key, such as
            // SavingProject or LoadingProject.
            progressInfo.Title = LocalizerBus.getL(title);
            progressInfo.Message = LocalizerBus.getL(title);
            progressInfo.Procent = procent;
            // A timeout of 5 applies while work is in progress; reaching 100 sets it to 0.
            progressInfo.Timeout = 5;

            if (procent >= 100) progressInfo.Timeout = 0;

            MessageBus.sendMessage(UpdateProgressMessage, progressInfo);
        }

        /// <summary>
        /// получить информацию о версии проекта (для внутреннего использования)
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> getProjectInfo()
        {
            // Each version parameter that is missing defaults to "0.00".
            Dictionary<string, string> retval = new Dictionary<string,string>();

            retval.Add("ProgramVersion", ParameterBus.getParameter<string>("ProgramVersionString", "0.00"));
            retval.Add("MinProgramVersion", ParameterBus.getParameter<string>("MinProgramVersionString", "0.00"));
            retval.Add("MaxProgramVersion", ParameterBus.getParameter<string>("MaxProgramVersionString", "0.00"));

            return retval;
        }

        /// <summary>
        /// проверяем версию программы
        /// </summary>
        /// <param name="projectInfo"></param>
        private bool checkProgramVersion(Dictionary<string, string> projectInfo)
        {
            // A missing dictionary, a missing key or a blank minimum version all count as
            // compatible.
            if (projectInfo == null) return true;

            if(!projectInfo.ContainsKey("MinProgramVersion")) return true;

            string stringMinVersion = projectInfo["MinProgramVersion"];

            if(string.IsNullOrWhiteSpace(stringMinVersion)) return true;

            string[] versionParts = stringMinVersion.Split('.');
            int major = 0;
            int minor = 0;
            
            // Example: "2.5" gives major 2 and minor 5, and against program version 2 and
            // subversion 3 the check fails because 5 > 3. A part that does not parse leaves 0,
            // since TryParse sets its output to 0 on failure, and parts after the second are
            // ignored.
            if (versionParts.Length >= 1) int.TryParse(versionParts[0], out major);
            if (versionParts.Length >= 2) int.TryParse(versionParts[1], out minor);

            // Both values are read from the parameter bus as integers and compared major first,
            // then minor only when the majors are equal.
            int programVersion = ParameterBus.getParameter<int>("ProgramVersion");
            int programSubversion = ParameterBus.getParameter<int>("ProgramSubversion");

            if (major > programVersion) return false;
            if ((major == programVersion) && (minor > programSubversion)) return false;

            return true;
        }
    }
}
