using telrara.Model;
using telrara.Info;

namespace telrara.Executors
{
	/// <summary>
	/// Команда приложению
	/// </summary>
	public interface IQuery
	{
		/// <summary>
		/// Код команды
		/// </summary>
		int OperationCode { get; set; }

		/// <summary>
		/// Ссылка на модель
		/// </summary>
		IModel Model { get; set; }

		/// <summary>
		/// Результат выполнения операции
		/// </summary>
		ResultCode ResultCode { get; set; }

		/// <summary>
		/// Устанавливает значение параметра
		/// </summary>
		/// <param name="parameterName">Имя параметра</param>
		/// <param name="value">Значение параметра</param>
		void setParameter(string parameterName, object value);

		/// <summary>
		/// Получает значение параметра с приведением к нужному типу
		/// </summary>
		/// <typeparam name="T">Параметризированный тип</typeparam>
		/// <param name="parameterName">Имя параметра</param>
		/// <returns>параметра</returns>
		T getParameter<T>(string parameterName);

		/// <summary>
		/// Получает значение параметра с приведением к нужному типу, примает значени по умолчанию, если нет парметра
		/// </summary>
		/// <typeparam name="T">Параметризированный тип</typeparam>
		/// <param name="parameterName">Имя параметра</param>
		/// <param name="defaultValue">Значение по умолчанию</param>
		/// <returns>параметра</returns>
		T getParameter<T>(string parameterName, T defaultValue);

		/// <summary>
		/// Наличие параметра
		/// </summary>
		/// <param name="parameterName">Имя параметра</param>
		/// <returns>true если есть</returns>
		bool isParameterExists(string parameterName);
	}
}
