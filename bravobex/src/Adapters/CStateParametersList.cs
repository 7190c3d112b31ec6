/*
 * Locked table of state parameters keyed by name, plus a device-level state, a measure state and
 * an owner reference. Every access to the dictionary locks on the dictionary itself. The scalar
 * properties IsChanged, State, MeasureState and Owner are not locked. setParameterValue sets
 * IsChanged to true, and only the IsChanged setter clears it. Measured parameters can be dropped
 * in bulk by removeMeasuredParameters while the others stay.
 */
using System;
using System.Collections.Generic;

namespace bravobex.Adapters
{
    public class CStateParametersList
    {
        private Dictionary<String, CStateParameter> _parameters;
        private bool _is_changed;

        private HardwareState _state;
        private HardwareMeasureState _measure_state;

        public CStateParametersList()
        {
            _parameters = new Dictionary<string, CStateParameter>();
            _is_changed = false;
            // Both states start as UNKNOWN until a caller assigns them.
            _state = HardwareState.UNKNOWN;
            _measure_state = HardwareMeasureState.UNKNOWN;
        }

        /// <summary>
        /// Получить все параметры текущего состояния
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CStateParameter> getParameters()
        {
            // Returns a copy of the values taken under the lock, so callers can enumerate it safely.
            IEnumerable<CStateParameter> res = null;
            lock (_parameters)
            {
                // Only the list is new. The parameter objects inside it are the shared ones, so
                // edits made through them reach this table.
                res = new List<CStateParameter>(_parameters.Values);
            }
            return res;
        }

        /// <summary>
        /// Получить один параметр
        /// </summary>
        /// <param name="parameter_name"></param>
        /// <returns></returns>
        public CStateParameter getParameter(String parameter_name)
        {
            // A null or empty name returns null up front, since Dictionary rejects a null key.
            if(String.IsNullOrEmpty(parameter_name))
            {
                return null;
            }
            CStateParameter res = null;
            lock (_parameters)
            {
                if (_parameters.ContainsKey(parameter_name))
                {
                    res = _parameters[parameter_name];
                }
            }
            return res;
        }

        /// <summary>
        /// Добавить параметр
        /// </summary>
        /// <param name="parameter"></param>
        public void addParameter(CStateParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }
            // The key is the name at the time of adding; renaming the parameter later does not
            // move its entry.
            String name = parameter.Name;
            if (String.IsNullOrEmpty(name))
            {
                return;
            }
            lock (_parameters)
            {
                // The first parameter added under a name stays; later ones with the same name are
                // ignored, not swapped in.
                if (_parameters.ContainsKey(name) == false)
                {
                    _parameters.Add(name, parameter);
                }
            }
        }

        /// <summary>
        /// Установить значение параметра
        /// </summary>
        /// <param name="parameter_name"></param>
        /// <param name="value"></param>
        public void setParameterValue(String parameter_name, Object value)
        {
            // parameter_name must not be null, because ContainsKey throws ArgumentNullException
            // for a null key.
            lock (_parameters)
            {
                if (_parameters.ContainsKey(parameter_name))
                {
                    CStateParameter param = _parameters[parameter_name];
                    if (param != null)
                    {
                        param.Value = value;
                        // Set on any assignment to an existing parameter, even with an unchanged
                        // value; unknown names leave the flag untouched.
                        _is_changed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Получить значение параметра
        /// </summary>
        /// <param name="parameter_name"></param>
        /// <returns></returns>
        public Object getParameterValue(String parameter_name)
        {
            Object res = null;
            lock (_parameters) // приватное свойство, можно блокировать
            {
                if (_parameters.ContainsKey(parameter_name) == false)
                {
                    return null;
                }
                CStateParameter param = _parameters[parameter_name];
                if (param != null)
                {
                    // Reading Value runs any calculation function while the lock is held, so a
                    // slow function delays every other caller of this table.
                    res = param.Value;
                }
            }
            return res;
        }

        public Object getParameterValueIgnoreCalcValueFunction(String parameter_name)
        {
            Object res = null;
            lock (_parameters)
            {
                if (_parameters.ContainsKey(parameter_name) == false)
                {
                    return null;
                }
                CStateParameter param = _parameters[parameter_name];
                if (param != null)
                {
                    // Bypasses the function and returns the stored value, which is the last one
                    // assigned or computed.
                    res = param.getCleanValue();
                }
            }
            return res;
        }

        /// <summary>
        /// Удалить измеренные параметры
        /// </summary>
        public void removeMeasuredParameters()
        {
            List<String> keys = new List<String>();
            lock (_parameters) // приватное свойство, можно блокировать
            {
                // Keys are collected under the same lock as the removal.
                foreach(KeyValuePair<String, CStateParameter> pair in _parameters)
                {
                    CStateParameter param = pair.Value;
                    // Values are never null here, because addParameter rejects null parameters.
                    if (param.IsMeasuredParameter)
                    {
                        keys.Add(pair.Key);
                    }
                }
                // Removal runs after the scan because changing a Dictionary while enumerating it
                // throws InvalidOperationException.
                foreach(String key in keys)
                {
                    _parameters.Remove(key);
                }
            }
        }

        public bool IsChanged
        {
            get
            {
                return _is_changed;
            }
            set
            {
                _is_changed = value;
            }
        }

        public HardwareState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public HardwareMeasureState MeasureState
        {
            get
            {
                return _measure_state;
            }
            set
            {
                _measure_state = value;
            }
        }

        public Object Owner
        {
            get;
            set;
        }

    }
}
