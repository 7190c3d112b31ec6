using System;
using System.Collections.Generic;

namespace telrara.Data
{
	/// <summary>
	/// Фильтр записей для хранилища данных
	/// </summary>
	public interface IFindFilter
	{
		///<Идентификатор секции, где хранится объект</summary>
		string SectionID { get; set; }

		///<Идентификатор объекта, что сгенерировал записи</summary>
		List<string> SourceID { get; set; }

		///<Идентификатор объекта, что указывается как получатель результатов вычислений</summary>
		string DestinationID { get; set; }

		///<Минимальное значение, которое вычисляется как истина, используется для частотной фильтрации</summary>
		double MinCorrectValue { get; set; }

		///<Максимальное значение, которое вычисляется как истина, используется для частотной фильтрации</summary>
		double MaxCorrectValue { get; set; }

		///<Граница частотного диапазона</summary>
		double MinRangeBorder { get; set; }

		///<Граница частотного диапазона</summary>
		double MaxRangeBorder { get; set; }

		///<Начало временного интервала</summary>
		DateTime StartDate { get; set; }

		///<Конец временного интервала</summary>
		DateTime EndDate { get; set; }

		///<Является ли пользовательским интервалом времени (записи с относительным временем принадлежат временному интервалу между двумя предыдущеими пиками)</summary>
		bool IsAutoScaleX { get; set; }

		///<Является ли пользовательским интервалом времени (записи с относительным временем принадлежат пользовательскому временному интервалу)</summary>
		bool IsUserDefinedInterval { get; set; }

		///<Максимальная высота пика (связано с частотным окном)</summary>
		double MaxPeakHeight { get; set; }

		///<Максимальная ширина пика (связано с временным окном)</summary>
		double MaxPeakWidth { get; set; }
	}
}
