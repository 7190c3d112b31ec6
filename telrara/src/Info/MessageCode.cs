namespace telrara.Info
{
	/// <summary>
	/// Код сообщения шины сообщений
	/// </summary>
	public enum MessageCode
	{
		//Использовать отправку в главный поток
        QUERY = 1,
		/// <summary>
		/// QUERY above carries an IQuery object. The values are sent as int codes, so changing a
		/// number breaks existing subscribers.
		/// </summary>
		UPDATE_ALL_VIEWS = 2, ///<Обновить все контрлы (не используеться)
        CURSOR_CHANGED = 3, ///<Положение курсора изменилось (не используеться)
        OBJECT_PROPERTY_CHANGED = 4, ///<У объекта было изменено значения свойства(использовать LinkedProperty)
        UPDATE_PROPERTY_VIEW = 5, ///<Обновить вьюшку свойств
        EXPAND_ALL_TREE_VIEW_ITEMS = 6, ///<Развернуть элементы дерева
        COLLAPSE_ALL_TREE_VIEW_ITEMS = 7, ///<Свернуть элементы дерева

        /// <summary>
        /// These numbers are the int keys in MessageBus, so each must stay unique.
        /// </summary>
        PROJECT_OPEN_FINISHED = 8, ///<Опреация открытия проекта завершена
        PROJECT_SAVE_FINISHED = 9, ///<Опреация сохранения проекта завершена
        EXECUTE_INSTRUMENT_FUNCTION = 10, ///<Выполнить функцию инструмента (обычно для обновления графиков на он был добавлен)

        SHOW_PROGRESS = 11, ///<Показать долгая операция
        SHOW_PROGRESS_STATUS_BAR = 12, ///<Показать долгая операция с помошью статус бара

		LONG_OPERATION_LIVE_MESSAGE = 13, ///<Сообщение о состоянии долгой операции

		LOG_VIEW_MESSAGE = 14, ///<Сдобавить сообщение в окно лога
        LOG_LAST_STRING_MESSAGE = 15, ///<Обновить последнее сообщение в окне лога (не используеться)
		LOG_VIEW_COMMAND = 16, ///<Добавить комманду в окно лога (не используеться)

		NEW_DATA_ADDED = 17, ///<Были добавлены данные
		DATA_FILTER_CHANGED = 18, ///<Параметры фильтри данных изменились

		VIEW_MODE_CHANGED = 19, ///<Режим показа графиков

        UPDATE_TREE_VIEW = 20, ///<обновить вьюху дерева объектов
        OBJECT_WAS_DELETED = 21, ///<Объект был удален
        ASYNC_OPERATION_STARTED = 22, ///<Асинхронная опреация стартовала
        ASYNC_OPERATION_FINISHED = 23, ///<Ассинхронная операция завершилась

        SHOW_STATUS_MESSAGE = 24, ///<вывести сообщение о состоянии долгой операции в статус бар
        NEW_PROJECT = 25, ///<было создания новый проекта
	}
}
