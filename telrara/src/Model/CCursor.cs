/*
 * Holds the model's current object; setting Object sends CURSOR_CHANGED with the new object, which
 * CInstrumentController forwards to the instruments.
 */
using System;

using telrara.Buses;
using telrara.Info;
using telrara.Objects;

namespace telrara.Model
{
    public class CCursor : ICursor
    {
        public void enableCursorChangeMessages(bool isEnable)
        {
            _isChangeMessageEnabled = isEnable;
        }

        private void setCurrentObject(IObject obj)
        {
            // Reference comparison: setting the same object again sends nothing, and a change made
            // while messages are disabled is never announced later.
            bool isChanged = obj != _currentObject;
            _currentObject = obj;

            if (isChanged && _isChangeMessageEnabled)
            {
                MessageBus.sendMessage((int)MessageCode.CURSOR_CHANGED, obj);
            }
        }

        public IObject Object { get { return _currentObject; } set { setCurrentObject(value); }}

        #region Fields
        private IObject _currentObject = null;

        private bool _isChangeMessageEnabled = true;
        #endregion
    }
}
