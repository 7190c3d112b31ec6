using System.Windows;
using telrara.Controllers;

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
            Loaded += (sender, e) => _mainController = new CMainController(this);
        }
    }
}
