using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;
using telrara.Controllers;
using telrara.Executors;
using telrara.Info;

namespace CSViewer
{
    /// <summary>
    /// Главное окно программы: держит именованные элементы, которые виды и инструменты
    /// запрашивают по имени (запрос 5), и создаёт главный контроллер на своём потоке.
    /// The main window: holds the named controls the views and instruments ask for by name
    /// (query 5) and creates the main controller on its own thread.
    /// </summary>
    public partial class MainWindow : Window
    {
        private CMainController _mainController; ///<Главный контроллер

        public MainWindow()
        {
            InitializeComponent();
            Loaded += onLoaded;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            _mainController = new CMainController(this);
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);

            // The update check runs only when the settings name a version file.
            string updatesCheckUrl = ConfigBus.getParameter<string>("UpdatesCheckUrl", string.Empty);
            if (!string.IsNullOrWhiteSpace(updatesCheckUrl))
            {
                CQuery queryCheckUpdates = new CQuery((int)QueryCode.CHECK_UPDATES);
                queryCheckUpdates.setParameter("url", updatesCheckUrl);
                queryCheckUpdates.setParameter("UpdatesUrl", ConfigBus.getParameter<string>("UpdatesUrl", string.Empty));
                MessageBus.sendMessageAsync((int)MessageCode.QUERY, queryCheckUpdates);
            }
        }

        /// <summary>
        /// Новый, открыть, сохранить, сохранить как: код запроса в Tag пункта меню.
        /// New, open, save, save as: the item's Tag holds the query code. New and open first ask
        /// whether the changes are to be saved.
        /// </summary>
        private void onProjectMenuClick(object sender, RoutedEventArgs e)
        {
            sendProjectQuery(int.Parse((string)((MenuItem)sender).Tag));
        }

        private void sendProjectQuery(int queryCode)
        {
            if ((queryCode == (int)QueryCode.NEW_PROJECT || queryCode == (int)QueryCode.OPEN_PROJECT) && isCancelledByChangesCheck(() => sendProjectQuery(queryCode)))
                return;
            MessageBus.sendQuery(new CQuery(queryCode));
        }

        private void onClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = isCancelledByChangesCheck(Close);
        }

        /// <summary>
        /// Спрашивает, сохранить ли изменения (запрос 21).
        /// Asks whether the changes are to be saved (query 21). A save it starts runs in the
        /// background: the action is then put off and run again once the save has finished
        /// (message 9).
        /// </summary>
        private bool isCancelledByChangesCheck(Action repeatAfterSave)
        {
            CQuery queryCheckChanges = new CQuery((int)QueryCode.CHECK_MODEL_CHANGES_SAVED);
            MessageBus.sendQuery(queryCheckChanges);
            if (queryCheckChanges.getParameter<bool>("IsOperationCancelled", false))
                return true;
            if (!queryCheckChanges.getParameter<bool>("WaitSaveFinished", false))
                return false;

            object saveFinishedHandle = null;
            saveFinishedHandle = MessageBus.subscribeToMessage((int)MessageCode.PROJECT_SAVE_FINISHED, args =>
            {
                MessageBus.unsubscribeFromMessage((int)MessageCode.PROJECT_SAVE_FINISHED, saveFinishedHandle);
                Dispatcher.BeginInvoke(repeatAfterSave);
            });
            return true;
        }
    }
}
