/*
 * Text arrives either as a plain string or as an IProgressInfo. onMessage moves to the main
 * window's UI thread, writes the text and starts a one-shot timer whose expiry clears the
 * TextBlock. Each new message stops the timer first, so only the latest message's timeout counts.
 * Both the message and clear paths do nothing when no main window is registered.
 */
using System;
using System.Timers;

using System.Windows;
using System.Windows.Controls;

using telrara.Buses;
using telrara.Utils;

namespace telrara.Views
{
    /// <summary>
    /// Shows status bar text from SHOW_PROGRESS_STATUS_BAR messages and clears it after a timeout.
    /// </summary>
    public abstract class CStatusBarMessageView : CView
    {
        private TextBlock _textBlock;
        private Timer _closeTimer;

        public override void initialize()
        {
            base.initialize();

            _closeTimer = new Timer();
            _closeTimer.Elapsed += _closeTimer_Elapsed;

            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, onMessage);
        }

        void _closeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A System.Timers.Timer repeats and fires on a pool thread, so it is switched off here
            // and clearView hops to the UI thread.
            _closeTimer.Enabled = false;
            clearView();
        }

        private void clearView()
        {
            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow == null)
            {
                return;
            }

            if (!mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action(clearView));
                return;
            }

            if (_textBlock != null)
            {
                _textBlock.Text = "";
            }
        }

        public override void linkWithControl(object control)
        {
            if (control is TextBlock)
            {
                _textBlock = control as TextBlock;
            }
        }

        public void onMessage(object arg)
        {
            string message = arg as string;
            IProgressInfo messageInfo = null;

            // A string is taken first; an argument that is neither a string nor an IProgressInfo
            // is ignored.
            if (message == null)
            {
                messageInfo = arg as IProgressInfo;
                if (messageInfo == null)
                {
                    return;
                }
            }

            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow == null)
            {
                return;
            }

            if (!mainWindow.Dispatcher.CheckAccess())
            {
                // Invoke blocks the sender until the text is set.
                mainWindow.Dispatcher.Invoke(new Action<object>(onMessage), arg);
                return;
            }

            _closeTimer.Enabled = false;
            if (_textBlock != null)
            {
                if (messageInfo != null)
                {
                    _textBlock.Text = messageInfo.Message;
                }
                else
                {
                    _textBlock.Text = message;
                }
            }

            if (messageInfo != null)
            {
                // A zero or negative timeout clears the text at once.
                if (messageInfo.Timeout <= 0)
                {
                    clearView();
                    return;
                }
                // Timeout is in seconds: a value of 3 gives an interval of 3000 ms.
                _closeTimer.Interval = messageInfo.Timeout * 1000;
                _closeTimer.Enabled = true;
                return;
            }
            // Plain strings stay for 5 seconds.
            _closeTimer.Interval = 5000;
            _closeTimer.Enabled = true;
        }
    }
}
