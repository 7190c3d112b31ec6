using System;
using System.Windows;
using telrara.Buses;
using telrara.Instruments;
using telrara.Model;
using telrara.Executors;
using telrara.Views;
using System.IO;
using telrara.Data;
using System.Globalization;
using System.Reflection;
using telrara.Common;
using Microsoft.Win32;

namespace telrara.Controllers
{
    /// <summary>
    /// Главный контроллер приложения, инкапсулирует всю логику по настройке системы
    /// </summary>
    public class CMainController
    {
        /// <summary>
        /// Set once in initialize and never replaced, so the model published on ParameterBus under
        /// "Model" stays the same object.
        /// </summary>
        private IModel _model; ///<Ссылка на модель системы
        private CInstrumentController _instrumentController; ///<Ссылка на контроллер инструментов
        private CQueryController _queryController; ///<Ссылка на контроллер операций
        private CViewController _viewController; ///<Ссылка на контроллер отображения
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="mainWindow">Главное окно, нужно для связи с шиной парметров</param>
        public CMainController(Window mainWindow)
        {
            // All setup, including the command-line open and the new-project query, runs inside
            // the constructor, so the caller must build this on the thread that owns mainWindow.
            initialize(mainWindow);
        }

        /// <summary>
        /// Инициализация компонентов
        /// </summary>
        /// <param name="mainWindow">Главное окно, нужно для связи с шиной парметров</param>
        private void initialize(Window mainWindow)
        {
            // The current Windows culture is only the fallback; a "CultureName" entry already
            // loaded into ConfigBus overrides it.
            string localizerDefaultCultureName = CultureInfo.CurrentCulture.Name;            
            LocalizerBus.setDefaultCulture(ConfigBus.getParameter("CultureName", localizerDefaultCultureName));
            // Must come after setDefaultCulture, because initialize builds the current culture
            // from the default name.
            LocalizerBus.initialize();
            
            // Registered before any controller is created, since sendQueryInMainThread reads
            // "MainWindow" from ParameterBus to reach the dispatcher.
            ParameterBus.setParameter("MainWindow", mainWindow);

            // The model is published before the controllers initialize, so they can fetch it from
            // ParameterBus under "Model".
            _model = new CModel();
            ParameterBus.setParameter("Model", _model);

            _queryController = new CQueryController();
            _queryController.initialize();

            _viewController = new CViewController();
            _viewController.initialize();

            _instrumentController = new CInstrumentController();
            _instrumentController.initialize();

            //ассоциация расширения telrara с программой для Windows 
            string applicationDirectory = Assembly.GetEntryAssembly().Location;
            // With no "ProjectFileExtension" parameter or a blank one, no file association is
            // written.
            string projectFileExtension = ParameterBus.getParameter<string>("ProjectFileExtension", string.Empty);
            if (!string.IsNullOrWhiteSpace(projectFileExtension))
                associateExtension(applicationDirectory, projectFileExtension);

            //если приложение запущено открытием файла, то открываем этот файл
            string[] parameters = Environment.GetCommandLineArgs();
            // Index 0 of GetCommandLineArgs is the program itself, so a file passed by the shell
            // is at index 1.
            if (parameters.Length > 1)
            {
                string fileName = parameters[1];
                if (!string.IsNullOrWhiteSpace(fileName))
                    if (File.Exists(fileName))
                    {
                        // Sent synchronously and followed by return, so a project opened from the
                        // command line never also gets a new empty project.
                        CQuery queryOpenProject = new CQuery((int)telrara.Info.QueryCode.OPEN_PROJECT);
                        queryOpenProject.setParameter("FileName", fileName);
                        MessageBus.sendQuery(queryOpenProject);
                        return;
                    }
            }

            //если программа запущена стандартно, создаем новый проект
            CQuery queryNewProject = new CQuery((int)telrara.Info.QueryCode.NEW_PROJECT);
            // Sent asynchronously, so the new-project handler runs on a thread-pool thread and the
            // constructor returns without waiting for it.
            MessageBus.sendMessageAsync((int) telrara.Info.MessageCode.QUERY, queryNewProject);
        }

        /// <summary>
        /// Устанавливает ассоциацию расширения файлов, с текущим приеложением
        /// </summary>
        /// <param name="applicationExecutablePath">Имя файла приложения(exe)</param>
        /// <param name="extension">Расширение файлов</param>
        public static void associateExtension(string applicationExecutablePath, string extension)
        {
            // The ",0" suffix names icon index 0 inside the executable, for example
            // "C:\app\telrara.exe,0".
            associateExtension(applicationExecutablePath, extension, applicationExecutablePath + ",0");
        }

        /// <summary>
        /// Устанавливает ассоциацию расширения файлов, с текущим приеложением, с парметрами
        /// </summary>
        /// <param name="applicationExecutablePath">Имя файла приложения(exe)</param>
        /// <param name="extension">Расширение файлов</param>
        /// <param name="icon">Путь к иконке для файлов</param>
        public static void associateExtension(string applicationExecutablePath, string extension, string icon)
        {
            // A blank extension would create a bare "." key, so nothing is written.
            if (string.IsNullOrWhiteSpace(extension))
                return;

            // Registry failures are shown to the user instead of being thrown, so startup carries
            // on without the association.
            try
            {
                // Writing under HKCU\Software\Classes changes only the current user, so no
                // administrator rights are needed.
                RegistryKey userClasses = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Classes", true);

                // For extension "dlz" this makes ".dlz" whose default value is "dlz_auto_file",
                // the ProgID created next.
                RegistryKey newExtKey = userClasses.CreateSubKey("." + extension);
                newExtKey.SetValue(string.Empty, extension + "_auto_file");

                RegistryKey extType = userClasses.CreateSubKey(extension + "_auto_file");
                RegistryKey iconDefault = extType.CreateSubKey("DefaultIcon");

                iconDefault.SetValue(string.Empty, icon);

                RegistryKey shell = extType.CreateSubKey("Shell");
                shell.SetValue(string.Empty, "Open");

                RegistryKey openKey = shell.CreateSubKey("Open");
                RegistryKey command = openKey.CreateSubKey("Command");
                RegistryKey ddeExec = openKey.CreateSubKey("ddeexec\\Topic");

                // The exe path and "%1" are quoted so paths with spaces reach the program as one
                // argument, arriving later as args[1].
                command.SetValue(string.Empty, "\"" + applicationExecutablePath + "\" \"%1\"");
                ddeExec.SetValue(string.Empty, "System");
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка записи в реестр. " + e.Message);
            }
        }
    }
}
