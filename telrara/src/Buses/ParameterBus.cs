using System.Collections.Generic;

namespace telrara.Buses
{
    /// <summary>
    /// Шина параметров. используется для хранения параметров приложения для быстрого доступа
    /// </summary>
    public class ParameterBus
    {
        /// <summary>
        /// Holds runtime objects such as "MainWindow" and "Model"; unlike ConfigBus, nothing here
        /// is saved to a file.
        /// </summary>
        protected static Dictionary<string, object> _parameters = new Dictionary<string, object>(); ///<Внутреннее хранилище параметров

        /// <summary>
        /// Устанавливает значение параметра
        /// </summary>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="value">Значение</param>
        public static void setParameter(string parameterName, object value)
        {
            if (string.IsNullOrWhiteSpace(parameterName)) return;
            if (_parameters.ContainsKey(parameterName))
            {
                _parameters[parameterName] = value;
            }
            else
            {
                _parameters.Add(parameterName, value);
            }
        }

        /// <summary>
        /// Получает значение параметра с автоматическим приведением к типу T
        /// </summary>
        /// <typeparam name="T">Параметризированный тип</typeparam>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="defaultValue">Значение по умолчанию, вернет если параметра нет</param>
        /// <returns>Значение с типом T</returns>
        public static T getParameter<T>(string parameterName, T defaultValue)
        {
            if (string.IsNullOrWhiteSpace(parameterName)) return defaultValue;
            if (!_parameters.ContainsKey(parameterName)) return defaultValue;

            // A stored value of another type makes this cast throw InvalidCastException.
            return (T)_parameters[parameterName];
        }

        /// <summary>
        /// Перегрузка для приведения к типу T
        /// </summary>
        /// <param name="parameterName">Имя параметра</param>
        /// <returns>Приведенный объект</returns>
        public static T getParameter<T>(string parameterName)
        {
            // A missing name throws KeyNotFoundException, so use the overload with defaultValue
            // when the entry is optional.
            return (T)_parameters[parameterName];
        }

        /// <summary>
        /// Наличие параметра
        /// </summary>
        /// <param name="parameterName">Имя параметра</param>
        /// <returns>True если параметр</returns>
        public static bool isParameterExists(string parameterName)
        {
            // A blank name returns false instead of throwing.
            if (string.IsNullOrWhiteSpace(parameterName)) return false;
            return _parameters.ContainsKey(parameterName);
        }
    }
}
