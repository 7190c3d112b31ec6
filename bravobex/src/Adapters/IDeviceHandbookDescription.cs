/*
 * Declares a catalogue entry for a device: group, type and code numbers, class, default and
 * catalogue names, data type, descriptor list name and main parameter name, plus per-parameter
 * error ranges that can be added, cleared and looked up.
 */
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Описание устройства в каталоге компании
    /// </summary>
    public interface IDeviceHandbookDescription
    {
        void addParameterError(string parameter_name, float min_value, float max_value, float error);
        void addParameterError(IParameterValueError parameter_error);
        void clearParameterErrors();
        /// <summary>
        /// Takes the value as well as the name, because each error is registered with a min-max
        /// sub-range of that parameter.
        /// </summary>
        float getParameterError(string parameter_name, float value);

        /// <summary>
        /// Функциональный тип устройства (регистратор, датчик)
        /// </summary>
        int DeviceGroup
        {
            get;
            set;
        }

        int DeviceType
        {
            get;
            set;
        }
        int DeviceCode
        {
            get;
            set;
        }
        string ClassName
        {
            get;
            set;
        }
        string DefaultName
        {
            get;
            set;
        }
        string CatologyDeviceName
        {
            get;
            set;
        }
        Type DataType
        {
            get;
            set;
        }
        string DescriptorListName
        {
            get;
            set;
        }
        string MainParameterName
        {
            get;
            set;
        }
    }
}
