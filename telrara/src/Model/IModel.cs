using System;
using System.Collections.Generic;
using telrara.Data;
using telrara.Objects;

namespace telrara.Model
{
	/// <summary>
	/// The single object model, shared through ParameterBus under "Model".
	/// </summary>
	public interface IModel
	{
		/// <summary>
		/// Курсор
		/// </summary>
		ICursor Cursor { get; set; }

		/// <summary>
		/// Очищает модель
		/// </summary>
		void clear();

		/// <summary>
		/// Добавляет объект в модель
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="updateParameters"></param>
		void addObject(IObject obj, bool updateParameters);

		/// <summary>
		/// Удаляет объект из модели
		/// </summary>
		/// <param name="obj"></param>
		void removeObject(IObject obj);

		/// <summary>
		/// Удаляет множество объектов из модели
		/// </summary>
		/// <param name="objects"></param>
		void removeObjects(List<IObject> objects);

		/// <summary>
		/// Получает объект по идентификатору
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		IObject getObjectById(string id);

		/// <summary>
		/// Получает объекты по наименованиям классов
		/// </summary>
		/// <param name="classNames"></param>
		/// <returns></returns>
		List<IObject> getObjectsByClassNames(List<string> classNames);

		/// <summary>
		/// Получает 
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		List<T> getObjectsCast<T>();

		/// <summary>
		/// Получить первый объект
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		IObject getFirstObject<T>();

		/// <summary>
		/// Получает все объекты
		/// </summary>
		/// <returns></returns>
		List<IObject> getAllObjects();

		/// <summary>
		/// Востоанавливает указатели
		/// </summary>
		void restorePointers();

		/// <summary>
		/// Получает объект по uid с участием кэширования
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		IObject getObjectByIdCached(string id);

		/// <summary>
		/// Очищает кэш объектов
		/// </summary>
		void clearObjectIdCache();

		/// <summary>
		/// Объект по имени
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		IObject getObjectByName(string name);

		/// <summary>
		/// Получение объекта по имени
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="name"></param>
		/// <returns></returns>
		T getObjectByNameCast<T>(string name);

		/// <summary>
		/// Запускает объекты по окончанию их восстановления
		/// </summary>
		void executeAfterLoad();

		/// <summary>
		/// Определяет первый объект, что удовлетворяет предикату
		/// </summary>
		/// <param name="predicate"></param>
		/// <returns></returns>
		IObject getObjectPredicate(Func<IObject, bool> predicate);

        /// <summary>
        /// Возвращает свободный числовой ID для заданного объекта
        /// </summary>
        /// <param name="obj">Объект, на основе типа которого определяется ID</param>
        /// <returns>Числовой идентификатор, который не занят моделью</returns>
        int getFreeNumericID(IObject obj);
	}
}
