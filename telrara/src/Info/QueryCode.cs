namespace telrara.Info
{
    /// <summary>
    /// Код операции
    /// </summary>
    public enum QueryCode
    {
        /// <summary>
        /// Values are cast to int for CQuery, so renumbering changes which executor receives an
        /// operation.
        /// </summary>
        CREATE_OBJECT = 1, ///<Создать объект
        NEW_PROJECT = 2, ///<Создать новый проект
        CLEAR_MODEL = 3, ///<Очистить модель
        CREATE_DEFAULT_OBJECTS = 4, ///<Создать объекты по умолчанию
        GET_COMPONENT_BY_NAME = 5, ///<Получить компонент по имени
        ADD_DATA_RECORD = 6, ///<Добавить запись данных
        ADD_DATA_RECORDS = 7, ///<Добавить записи данных
        GET_RECORDS = 8, ///<Получить записи
        REMOVE_ALL_RECORDS = 9, ///<Удалить все записи
        SET_CURRENT_OBJECT = 10, ///<Выбрать объект, как активный
        GET_CURRENT_OBJECT = 11, ///<Получить выбранный объект
        DELETE_OBJECT = 12, ///<Удалить объект
        SAVE_PROJECT = 13, ///<Сохранить проект
        SAVE_AS_PROJECT = 14, ///<Сохранить проект как
        OPEN_PROJECT = 15, ///<Открыть проект
        RESTORE_POINTERS = 16, ///<Восстановить указатели
        GET_RELATIVE_TIME_VALUE_GREATER = 17, ///<Получить большее значения времени
        GET_RELATIVE_TIME_VALUE_LOWER = 18, ///<Получить меньшее значение времени
        LOCALIZE_WINDOW = 19, ///<Локализудет окно
        EXECUTE_AFTER_LOAD = 20, ///<Вызвать функцию информирования о проекте после загрузки
        CHECK_MODEL_CHANGES_SAVED = 21, ///<Проверяет все ли изменения в проект были сохранены
        GET_ALL_DATA = 22, ///<Получить все данные
        SET_ALL_DATA = 23, ///<Установить все данные
		DUBLICATE_DATA_SECTION = 24, ///<Дублировать секцию
        SET_CURSOR_TO_DEFAULT_OBJECT = 25, ///<Установить курсор на объект по умолчанию
		REMOVE_RECORDS = 26, ///<Удаляет записи из хранилища
        REMOVE_PEAKS = 27, ///<Удаляет записи из хранилища

        SET_LONG_OPERATION_START = 28, ///<Начало долгой операции
        SET_LONG_OPERATION_END = 29, ///<Конец долгой операции

        CHECK_UPDATES = 30, ///<Проверить обновления
        FLUSH_DATA = 31, ///<Очистить данные
		GET_LAST_RECORDS = 32, ///<Получить последние записи с таблицы вибрации
        /// <summary>
        /// No description is given for this operation code.
        /// </summary>
        COPY_RECORDS = 33,
    }
}
