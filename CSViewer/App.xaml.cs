using System;
using System.Windows;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Instruments;
using telrara.Model;
using telrara.Objects;
using telrara.Views;

namespace CSViewer
{
    /// <summary>
    /// Запуск программы: регистрирует папку модулей, загружает и сохраняет настройки.
    /// The program's start: registers the module folder, loads the settings and saves them on exit.
    /// </summary>
    public partial class App : Application
    {
        public static readonly string SettingsFileName = AppDomain.CurrentDomain.BaseDirectory + "CSViewer.settings.xml";

        protected override void OnStartup(StartupEventArgs e)
        {
            // Executors, instruments, views and object classes are found in the DLLs beside the exe.
            CQueryController.addModuleFolder("exepath");
            CInstrumentController.addModuleFolder("exepath");
            CViewController.addModuleFolder("exepath");
            CObjectFactory.addModuleFolder("exepath");

            ConfigBus.loadConfig(SettingsFileName);

            ParameterBus.setParameter("ProgramName", "CSViewer");
            ParameterBus.setParameter("ProgramShortName", "CSViewer");
            ParameterBus.setParameter("ProgramVersion", 1);
            ParameterBus.setParameter("ProgramSubversion", 0);
            ParameterBus.setParameter("ProgramBuild", 0);
            ParameterBus.setParameter("ProgramVersionString", "1.00.0");
            ParameterBus.setParameter("ProjectFileExtension", "bvproj");

            // The collector flushes its records into the project's SQLite file.
            CDataCollector.DiskDataStorageType = typeof(CSQLiteDataStorage);

            // The singletons a new project holds; the bravobex code looks them up with getFirstObject.
            CModel.addDefaultObjectClassName("bravobexRegistratorManager");
            CModel.addDefaultObjectClassName("bravobexAnaliticManager");
            CModel.addDefaultObjectClassName("bravobex3DModelManager");
            CModel.addDefaultObjectClassName("bravobexZigBeeHost");

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ConfigBus.saveConfig(SettingsFileName);
            base.OnExit(e);
        }
    }
}
