/*
 * Binds an instrument to a WPF Button or MenuItem. linkWithControl routes the control's click to
 * select() and shows the hotkey as tooltip or gesture text. setEnabled applies an enabled state to
 * the bound control, forcing it off (and optionally hiding the control) while the "IsFileLocked"
 * parameter is set, and moves itself onto the control's dispatcher thread when called from
 * elsewhere.
 */
using System.Windows.Controls;
using telrara.Buses;
using telrara.Info;
using System.Windows;

namespace telrara.Instruments
{
    /// <summary>
    /// Класс инструментов с кнопками.
    /// </summary>
    public abstract class CPushButtonInstrument : CInstrument
    {
        //! Кнопка, с которой связан данный объект.
        protected Button _linkedButton = null;

        //! Кнопка меню, с которой связан данный объект.
        protected MenuItem _linkedMenuItem = null;


        public override void linkWithControl(object control)
        {
            base.linkWithControl(control);

            // Any other control type gets only the base linking.
            if (control is Button)
            {
                _linkedButton = control as Button;
                if (_linkedButton != null)
                {
                    // Each call adds another handler, so linking the same button twice makes one
                    // click call select twice.
                    _linkedButton.Click += _linkedButtonClick;
                    string toolTip = LocalizerBus.getL(_toolTipText);
                    if (!string.IsNullOrWhiteSpace(_hotKeyToolTip))
                    {
                        // A tooltip text "X" with hotkey "Y" shows as "X (Y)".
                        toolTip += @" (" + _hotKeyToolTip + @")";
                    }
                    _linkedButton.ToolTip = toolTip;
                }
            }
            else if (control is MenuItem)
            {
                _linkedMenuItem = control as MenuItem;
                if (_linkedMenuItem != null)
                {
                    _linkedMenuItem.Click += _linkedMenuItemClick;
                    if (!string.IsNullOrWhiteSpace(_hotKeyToolTip))
                    {
                        _linkedMenuItem.InputGestureText = _hotKeyToolTip;
                    }
                }
            }
        }

        private void _linkedMenuItemClick(object sender, RoutedEventArgs e)
        {
            select();
        }

        private void _linkedButtonClick(object sender, RoutedEventArgs e)
        {
            select();
        }

        public override void setEnabled(bool isEnabled)
        {
            if (_linkedButton != null && !_linkedButton.Dispatcher.CheckAccess())
            {
                // Off the UI thread the whole method reruns on the button's dispatcher and
                // returns, so the menu item is handled within that rerun.
                _linkedButton.Dispatcher.Invoke(new System.Action<bool>(setEnabled), isEnabled);
                return;
            }

            if (_isDisabledIfFileLocked && ParameterBus.getParameter<bool>("IsFileLocked", false))
            {
                // When the file is locked and the flag is set, the control is disabled whatever
                // the caller passed.
                isEnabled = false;
            }

            if (_linkedButton != null)
            {
                _linkedButton.IsEnabled = isEnabled;

                if (_isUnvisibleIfFileLocked)
                {
                    // Collapsed hides the control and frees its layout space; this runs only when
                    // _isUnvisibleIfFileLocked is set.
                    _linkedButton.Visibility = ParameterBus.getParameter<bool>("IsFileLocked", false) ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            // This check matters for an instrument bound only to a menu item, which has no button
            // whose dispatcher was checked above.
            if (_linkedMenuItem != null && !_linkedMenuItem.Dispatcher.CheckAccess())
            {
                _linkedMenuItem.Dispatcher.Invoke(new System.Action<bool>(setEnabled), isEnabled);
                return;
            }

            if (_linkedMenuItem != null)
            {
                _linkedMenuItem.IsEnabled = isEnabled;

                if (_isUnvisibleIfFileLocked)
                {
                    _linkedMenuItem.Visibility = ParameterBus.getParameter<bool>("IsFileLocked", false) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }
    }
}
