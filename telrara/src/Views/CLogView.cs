/*
 * Base for views that show log text in a separate TextBoxDialog window. A derived view opens the
 * window with showDialog and passes messages to onMessage. onMessage turns each message into text
 * through messageToString and appends it on the main window's UI thread. Closing the window clears
 * the reference, so the next showDialog builds a new one.
 */
using System;
using System.Timers;

using System.Windows;
using System.Windows.Controls;

using telrara.Buses;
using telrara.Utils;
using telrara.Controls;

namespace telrara.Views
{
    public abstract class CLogView : CView
    {
        /// <summary>
        /// Set through setWindowTitle, which stores the localized form. It is applied every time
        /// the dialog is shown or text is added.
        /// </summary>
        private string _windowTitle = "Log";
        private TextBoxDialog _dialog;
        private Timer _closeTimer;

        public override void initialize()
        {
            base.initialize();

            _closeTimer = new Timer();
            // Elapsed only switches the timer off again; onMessage also switches it off on every
            // message.
            _closeTimer.Elapsed += _closeTimer_Elapsed;
        }

        void _closeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _closeTimer.Enabled = false;
        }

        protected void showDialog() 
        {
            // The dialog is a window, so it is made and shown on the UI thread, as closeDialog does.
            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow != null && !mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action(showDialog));
                return;
            }

            // An existing dialog is reused, so repeated calls only bring it back with the current
            // title.
            if (_dialog == null)
            {
                _dialog = new TextBoxDialog();
                _dialog.Closed += _dialog_Closed;
            }

            _dialog.Title = _windowTitle;
            _dialog.Show();
        }

        private void closeDialog()
        {
            if (_dialog == null)
            {
                return;
            }

            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow == null)
            {
                return;
            }

            if (!mainWindow.Dispatcher.CheckAccess())
            {
                // Invoke blocks the calling thread until the close has run on the UI thread.
                mainWindow.Dispatcher.Invoke(new Action(closeDialog));
                return;
            }

            _dialog.Close();
            _dialog = null;
        }

        public override void linkWithControl(object control)
        { }

        public void onMessage(object arg)
        {
            // The message is converted before the thread hop, and a null result drops it.
            string text = messageToString(arg);
            if (text == null)
            {
                return;
            }
            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow == null)
            {
                return;
            }

            if (!mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action<object>(onMessage), arg);
                return;
            }

            _closeTimer.Enabled = false;
            // Without an open dialog the text is dropped, not buffered.
            if (_dialog == null)
            {
                return;
            }

            _dialog.Title = _windowTitle;
            _dialog.addText(text);
            _dialog.Show();
        }

        /// <summary>
        /// The default accepts only strings; a derived view can render other message types.
        /// </summary>
        protected virtual string messageToString(object message)
        {
            return message as string;
        }

        void _dialog_Closed(object sender, EventArgs e)
        {
            // A closed WPF window cannot be shown again, so the reference is cleared and
            // showDialog makes a fresh one.
            _dialog = null;
        }

        protected void setWindowTitle(string title)
        {
            _windowTitle = LocalizerBus.getL(title);
        }
    }
}
