using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows.Media;
using telrara.Common;

namespace telrara.Buses
{
    /// <summary>
    /// Шина настроек. используется для хранения настроек приложения
    /// </summary>
	public class ConfigBus
	{
		/// <summary>
		/// Values are stored as typed objects; saveConfig writes their type names back so
		/// loadConfig can rebuild them.
		/// </summary>
		protected static Dictionary<string, object> _parameters = new Dictionary<string, object>(); ///<Внутреннее хранилище параметров

		/// <summary>
		/// Загружает настройки из xml файла
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		public static void loadConfig(string fileName)
		{
			if (string.IsNullOrWhiteSpace(fileName)) return; //Не корректное имя файла                       
			if (!File.Exists(fileName)) return;              //Файла нет

			// All values in memory are discarded, even ones set before the load, but only once the
			// file has been found.
			_parameters.Clear();

			// Uses Add, so a name repeated in the file throws and stops the rest of the load. A
			// missing Settings root also throws.
			foreach (XElement settingXml in XDocument.Load(fileName).Element("Settings").Elements("Setting"))
			{
				var value = settingXml.Value;

				XAttribute nameAttribute = settingXml.Attribute("name");
				if (nameAttribute == null) continue;
				var name = nameAttribute.Value;

				XAttribute typeAttribute = settingXml.Attribute("type");
				if (typeAttribute == null)
				{
					_parameters.Add(name, value);
					continue;
				}

				var type_string = typeAttribute.Value;

				if (type_string == typeof(string).FullName)
				{
					_parameters.Add(name, value);
					continue;
				}

				if (type_string == typeof(double).FullName)
				{
				    double value_double;
                    // A double that cannot be parsed is stored as 0.0, not left out.
                    if (CCommonFunctions.TryStrToDouble(value, out value_double)) 
                        _parameters.Add(name, value_double);
				    else
				        _parameters.Add(name, 0.0);

				    continue;
				}

				Type type = Type.GetType(type_string); //Тип сложный

				// The Color type lives in the WPF assembly, so Type.GetType cannot find it by its
				// plain name and it is looked up from Colors.Red instead.
				if (type == null && type_string == "System.Windows.Media.Color")
					type = Colors.Red.GetType();

				// Types from other assemblies are looked up among the loaded assemblies.
				if (type == null)
				{
					foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						type = assembly.GetType(type_string);
						if (type != null) break;
					}
				}

				object result = null;
				try
				{
					//Пробуем через Parse
					var parse_method = type.GetMethod("Parse", new Type[] { typeof(string) });
					if (parse_method != null)
					{
						result = parse_method.Invoke(null, new object[] { value });
					}
					else if (type_string == "System.Windows.Media.Color") //Только для цвета
					{
						result = (Color)ColorConverter.ConvertFromString(value);
					}
					else if (type.IsEnum)
					{
						result = Enum.Parse(type, value);
					}
				}
				catch (Exception)
				{ //Не получилось, просто создадим тип
					// When parsing fails, value types fall back to their default value and
					// reference types stay null; the entry is still added.
					if (type != null && type.IsValueType) result = Activator.CreateInstance(type);
				}

				_parameters.Add(name, result);

				continue;
			}
		}

		/// <summary>
		/// Сохраняет параметры в xml файл
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		public static void saveConfig(string fileName)
		{
			//Формируем xml
			XDocument doc = new XDocument();
			XElement settings = new XElement("Settings");
			doc.Add(settings);

			foreach (var kvp in _parameters)
			{
				string value = string.Empty;
				string type = string.Empty;

				if (kvp.Value != null)
				{
					// ToString uses the current culture, so a double saved as "1,5" only reads
					// back because TryStrToDouble accepts both separators.
					value = kvp.Value.ToString();
					// A null value is written with an empty type, and on load an empty type name
					// is not found, so the value comes back as null.
					type = kvp.Value.GetType().FullName;
				}

				XElement setting = new XElement("Setting", value);
				XAttribute settingName = new XAttribute("name", kvp.Key); //Имя настройки
				setting.Add(settingName);
				XAttribute settingType = new XAttribute("type", type); //Тип объекта
				setting.Add(settingType);

				settings.Add(setting);
			}

			doc.Save(fileName);
		}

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

			// A stored value of another type makes this cast throw, not return defaultValue.
			return (T)_parameters[parameterName];
		}

		/// <summary>
		/// Перегрузка для приведения к типу T
		/// </summary>
		/// <param name="parameterName">Имя параметра</param>
		/// <returns>Приведенный объект</returns>
		public static T getParameter<T>(string parameterName)
		{
			// A missing name throws KeyNotFoundException.
			return (T)_parameters[parameterName];
		}

		/// <summary>
		/// Наличие параметра
		/// </summary>
		/// <param name="parameterName">Имя параметра</param>
		/// <returns>True если параметр</returns>
		public static bool isParameterExists(string parameterName)
		{
			// A null name throws, unlike ParameterBus.isParameterExists.
			return _parameters.ContainsKey(parameterName);
		}
    }
}
