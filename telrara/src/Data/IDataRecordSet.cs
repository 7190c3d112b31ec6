using System;
using System.Collections.Generic;
using telrara.Data;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;

namespace telrara.Data
{
	/// <summary>
	/// Набор данных, объекта IObject полученный с IDataStorage
	/// </summary>
	public interface IDataRecordSet
	{
		/// <summary>
		/// Определяет диапазон дат объекта
		/// </summary>
		/// <param name="minTime">минимальная дата объекта (выход)</param>
		/// <param name="maxTime">максимальная дата объекта (выход)</param>
		void getMinMaxTime(ref DateTime minTime, ref DateTime maxTime);

		///<Объект, что генерирует данные</summary>
		IObject DataSourceObject { get; set; }

		///<UID объекта, что генерирует данные</summary>
		string DataSourceUID { get; set; }

		///<Записи</summary>
		List<IDataRecord> DataRecords { get; set; }
	}
}
