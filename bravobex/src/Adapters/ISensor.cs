/*
 * Declares a sensor as an active, cloneable data source device. It has its own parameter
 * descriptors, named float coefficients, a measurement interval, a channel number and a flag for
 * writing extended information, and its limits can be updated from a data record value.
 */
using telrara.Objects;
using System;
using System.Collections.Generic;

namespace bravobex.Adapters
{
    /// <summary>
    /// Датчик, наблюдаемый контроллером
    /// </summary>
    public interface ISensor : IActiveDevice, IDataSourceDevice, IObject, ICloneable
    {
        void updateLimitsByValue(IDataRecordValue value);
        void setCoefficient(string name, float value);
        List<IParameterDescriptor> getParameterDescriptors();

        /// <summary>
        /// Интервал измерения
        /// </summary>
        TimeSpan Interval
        {
            get;
            set;
        }
        int SensorChannelNumber
        {
            get;
            set;
        }
        bool IsNeedWriteExtendedInfo
        {
            get;
            set;
        }
    }
}
