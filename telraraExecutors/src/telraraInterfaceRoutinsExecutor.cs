/*
 * Answers two interface queries for the WPF main window: finding an element by name, and
 * localizing the texts of a given window. The lookup uses the main window taken from ParameterBus
 * on first use and then cached. Localization walks the window's element tree recursively. Any
 * title, header or content string that begins with L_ is replaced by the localizer's text for the
 * rest of the key, and all other strings are left as they are.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace telrara.Executors
{
    public class telraraInterfaceRoutinsExecutor : CExecutor
    {
        /// <summary>
        /// Filled lazily by getComponentByName on the first lookup and reused afterwards.
        /// </summary>
        private Window        _mainWindow = null;

        public override void initialize() { // override
            base.initialize();
            addOperationCode(5);
            addOperationCode(19);
        }

        public override bool isCreatable()
        {
            return true;
        }

        //-------------------------------------------------------------------------
        public override void execute(telrara.Executors.IQuery query)
        {
            if (query == null)
                return;
            int oc = query.OperationCode;

            switch (oc)
            {
                case 5:
                    getComponentByName(query);
                    break;
                case 19:
                    localizeWindow(query);
                    break;
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Вернуть объект интерфейса по его имени
        /// </summary>
        /// <param name="query"></param>
        private void getComponentByName(telrara.Executors.IQuery query)
        {
            // The window must already be registered under MainWindow by the time the first lookup
            // query arrives.
            if (_mainWindow == null)
                _mainWindow = ParameterBus.getParameter<Window>("MainWindow");

            object Component = null;
            string ComponentName = query.getParameter<string>("ComponentName");

            // FindName searches the window's name scope first; only when that finds nothing is the
            // logical tree searched by name. A null result is still stored in Component.
            Component = _mainWindow.FindName(ComponentName);
            if (Component == null)
                Component = LogicalTreeHelper.FindLogicalNode(_mainWindow, ComponentName);
            query.setParameter("Component", Component);
        }

        private void localizeWindow(telrara.Executors.IQuery query)
        {
            Window window = query.getParameter<Window>("Window", null);
            if (window == null)
                return;

            // The title is localized separately because the tree walk below only handles headers
            // and content.
            window.Title = localizeElementString(window.Title);
            setWPFControlLocalization(window);
        }

        /// <summary>
        /// Visits one element, localizes whatever text it carries, then recurses into its logical
        /// children.
        /// </summary>
        public void setWPFControlLocalization(DependencyObject uiElement)
        {
            Grid grid = uiElement as Grid;
            if (grid != null)
            {
                foreach (UIElement child in grid.Children)
                    setWPFControlLocalization(child);
            }

            // DataGrid columns are reached through Columns because a column is not an element of
            // the logical tree, so the generic walk at the end would not reach it.
            DataGrid dataGrid = uiElement as DataGrid;
            if (dataGrid != null)
            {
                foreach (DataGridColumn child in dataGrid.Columns)
                    setWPFControlLocalization(child);
            }

            DataGridColumn dcolumn = uiElement as DataGridColumn;
            if (dcolumn != null)
                dcolumn.Header = localizeElementString(dcolumn.Header as string);

            Control control = uiElement as Control;
            // TextBoxes are excluded so text typed into them is never rewritten.
            if (control != null && !(control is TextBox))
            {
                HeaderedItemsControl headeredItemsControl = uiElement as HeaderedItemsControl;
                if (headeredItemsControl != null)
                    headeredItemsControl.Header = localizeElementString(headeredItemsControl.Header as string);
                // Button.
                ContentControl ccControl = uiElement as ContentControl;
                // TabItem content is left alone, but its Header is still localized below, because
                // a TabItem is a HeaderedContentControl.
                if (ccControl != null && !(ccControl is TabItem))
                {
                    object content = ccControl.Content;
                    if (content != null)
                    {
                        // Only plain string content or a TextBlock's Text is replaced; other
                        // content types are left to the recursive walk.
                        if (content is string)
                        {
                            ccControl.Content = localizeElementString(ccControl.Content as string);
                        }
                        else if (content is TextBlock)
                        {
                            TextBlock textBlock = content as TextBlock;
                            textBlock.Text = localizeElementString(textBlock.Text);
                        }
                    }
                }
                HeaderedContentControl hccControl = uiElement as HeaderedContentControl;
                if (hccControl != null)
                    hccControl.Header = localizeElementString(hccControl.Header as string);
            }

            // Non-DependencyObject logical children, such as plain strings, are skipped because
            // they cannot be recursed into.
            foreach (object child in LogicalTreeHelper.GetChildren(uiElement))
            {
                DependencyObject depChild = child as DependencyObject;
                if (depChild != null)
                    setWPFControlLocalization(depChild);
            }
        }
        /// <summary>
        /// Попытка локализовать каждое слово, начинающееся с L_
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string localizeElementString(string str)
        {
            // Example: "L_Save" returns LocalizerBus.getL("Save"), while "Save", null or
            // whitespace-only text is returned unchanged. The prefix check is case-sensitive.
            if (string.IsNullOrWhiteSpace(str))
                return str;
            string prefix = "L_";
            if (!str.StartsWith(prefix))
                return str;
            return LocalizerBus.getL(str.Substring(prefix.Length));
        }
    }
}
