/*
 * A request object carrying an operation code, named parameters, a model reference and a result
 * code that starts as RESULT_UNKNOWN. setParameter adds or overwrites a value, while a blank name
 * is reported to ErrorBus as a warning and ignored. Of the two getParameter forms, the plain one
 * throws for a missing name, and the defaulted one returns the default for a missing or blank
 * name. Both cast the stored object directly to T.
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Info;
using telrara.Model;

namespace telrara.Executors
{
    /// <summary>
    /// Класс запроса.
    /// </summary>
    public class CQuery : IQuery
    {
        //! Код операции.
        private int _operationCode;

        //! Модель данных.
        private IModel _model = null;

        //! Набор параметров запроса.
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        //! Код результата выполнения.
        private ResultCode _resultCode = ResultCode.RESULT_UNKNOWN;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public CQuery()
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="operationCode">Код операции.</param>
        public CQuery(int operationCode)
        {
            _operationCode = operationCode;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="operationCode">Код операции.</param>
        /// <param name="parameterName">Имя параметра запроса.</param>
        /// <param name="value">Значение параметра запроса.</param>
        public CQuery(int operationCode, string parameterName, object value)
        {
            _operationCode = operationCode;
            // A blank name only logs a warning, leaving the query with no parameters.
            setParameter(parameterName, value);
        }

        public void setParameter(string parameterName, object value)
        {
            if (string.IsNullOrWhiteSpace(parameterName))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, @"CQuery. OperationCode: " + _operationCode.ToString() + @" parameterName is Empty");
                return;
            }

            if (_parameters.ContainsKey(parameterName))
            {
                _parameters[parameterName] = value;
            }
            else
            {
                _parameters.Add(parameterName, value);
            }
        }

        public T getParameter<T>(string parameterName)
        {
            // The cast is an unboxing: after setParameter("n", 5), getParameter<int>("n") works,
            // but getParameter<long>("n") throws InvalidCastException.
            return (T)_parameters[parameterName];
        }

        public T getParameter<T>(string parameterName, T defaultValue)
        {
            if (string.IsNullOrWhiteSpace(parameterName))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, @"CQuery. OperationCode: " + _operationCode.ToString() + @" parameterName is Empty");
                return defaultValue;
            }

            if (_parameters.ContainsKey(parameterName))
            {
                // A stored null read as a value type throws NullReferenceException on unboxing,
                // even though a default was supplied.
                return (T)_parameters[parameterName];
            }
            else
            {
                return defaultValue;
            }
        }

        public bool isParameterExists(string parameterName)
        {
            if (string.IsNullOrWhiteSpace(parameterName))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, @"CQuery. OperationCode: " + _operationCode.ToString() + @" parameterName is Empty");
                return false;
            }

            return _parameters.ContainsKey(parameterName);
        }

        public int OperationCode
        {
            get
            {
                return _operationCode;
            }

            set
            {
                _operationCode = value;
            }
        }

        public IModel Model
        {
            get
            {
                return _model;
            }

            set
            {
                _model = value;
            }
        }

        public ResultCode ResultCode
        {
            get
            {
                return _resultCode;
            }

            set
            {
                _resultCode = value;
            }
        }
    }
}
