/*
 * Disables the main window during a long operation and enables it again afterwards, with a
 * 30-second timer that enables it anyway if no end query arrives. The start and end handlers both
 * re-invoke themselves on the window's dispatcher before touching the window, so they can be
 * called from any thread. While the timer runs, any of the four subscribed bus messages restarts
 * its countdown. An operation that keeps sending those messages therefore keeps the window locked.
 */
using System;
using telrara.Buses;
using System.Windows;
using System.Timers;
using System.Windows.Controls;
using telrara.Utils;

namespace telrara.Executors
{
    public class telraraLongOperationExecutor : CExecutor
    {
        /// <summary>
        /// Runs only between a start and an end; created in initialize and kept disabled until
        /// startLongOperation turns it on.
        /// </summary>
        private Timer _unlockTimer = null;

        public override void initialize()
        { // override
            base.initialize();

            _unlockTimer = new Timer();
            // 30 seconds, expressed in milliseconds.
            _unlockTimer.Interval = 30 * 1000;
            _unlockTimer.Enabled = false;
            _unlockTimer.Elapsed += new ElapsedEventHandler(_unlockTimer_Elapsed);

            addOperationCode(28);
            addOperationCode(29);
            MessageBus.subscribeToMessage(13, new Action<object>(onLongOperationMessage));
            MessageBus.subscribeToMessage(11, new Action<object>(onLongOperationMessage));
            MessageBus.subscribeToMessage(15, new Action<object>(onLongOperationMessage));
            MessageBus.subscribeToMessage(14, new Action<object>(onLongOperationMessage));

        }

        private void onLongOperationMessage(object arg)
        {
            // Switching Enabled off and back on restarts the interval from zero; when no long
            // operation is active the message is ignored.
            if (_unlockTimer.Enabled)
            {
                _unlockTimer.Enabled = false;
                _unlockTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on a timer thread; endLongOperation moves itself onto the dispatcher before
        /// enabling the window.
        /// </summary>
        void _unlockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _unlockTimer.Enabled = false;
            endLongOperation(null);
        }
        
        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null)
                return;
            switch (query.OperationCode)
            {
                case 28:
                    startLongOperation(query);
                    break;
                case 29:
                    endLongOperation(query);
                    break;
            }
        }

        private void startLongOperation(IQuery query)
        {
            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            // Without a registered main window nothing is locked, and the timer is not started
            // either.
            if (mainWindow == null)
                return;
            if (!mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action<IQuery>(startLongOperation), query);
                return;
            }
            mainWindow.IsEnabled = false;
            // The safety timer starts only after the window has been disabled, so a timeout always
            // has a lock to release.
            _unlockTimer.Enabled = true;
        }

        private void endLongOperation(IQuery query)
        {
            Window mainWindow = ParameterBus.getParameter<Window>("MainWindow");
            if (mainWindow == null)
                return;
            if (!mainWindow.Dispatcher.CheckAccess())
            {
                mainWindow.Dispatcher.Invoke(new Action<IQuery>(endLongOperation), query);
                return;
            }
            mainWindow.IsEnabled = true;
            _unlockTimer.Enabled = false;
        }
    }
}
