/*
 * Abstract ISensor implementation on top of CActiveDevice that adds only storage: a sampling
 * interval, an extended-info flag, the last data record and a channel number. Each is kept in a
 * field or auto-property and handed back unchanged. Being abstract, it is used only through
 * subclasses.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Helpers;
using telrara.Info;
using System.Linq.Expressions;


namespace bravobex.Adapters
{
    /// <summary>
    /// Base class for Alviria sensors. Descriptors are always null, and setting coefficients or
    /// limits does nothing here.
    /// </summary>
    public abstract class CAlviriaSensorBase : CActiveDevice, ISensor
    {
        /// <summary>
        /// Stored as given with no range check, so a zero or negative span passes through to
        /// whatever reads Interval.
        /// </summary>
        private TimeSpan _interval;
        private bool _isNeedWriteExtendedInfo;
        private IDataRecord _lastValue;

        public List<IParameterDescriptor> getParameterDescriptors()
        {
            return null;
        }

        public void setCoefficient(string name, float value)
        {
            
        }

        public TimeSpan Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
            }
        }

        public bool IsNeedWriteExtendedInfo
        {
            get
            {
                return _isNeedWriteExtendedInfo;
            }
            set
            {
                _isNeedWriteExtendedInfo = value;
            }
        }

        #region ISensor Members


        /// <summary>
        /// Null until first assigned; there is no check or event on assignment.
        /// </summary>
        public IDataRecord LastValue
        {
            get
            {
                return _lastValue;
            }
            set
            {
                _lastValue = value;
            }
        }

        #endregion

        /// <summary>
        /// Defaults to 0 until set; not validated.
        /// </summary>
        public int SensorChannelNumber
        {
            get;
            set;
        }

        public void updateLimitsByValue(IDataRecordValue value)
        {
            
        }
    }
}
