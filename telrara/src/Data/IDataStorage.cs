using System.Collections.Generic;
using telrara.Objects;

namespace telrara.Data
{
    /// <summary>
    /// Storage for measurement records, grouped into sections. Methods that return records fill the
    /// list passed in instead of returning a new one, so callers create it and may reuse it.
    /// </summary>
    public interface IDataStorage
    {
        /// <summary>
        /// Добавляет данные
        /// </summary>
        /// <param name="sectionId">Идентификтор секции в которую будет добавлена запись</param>
        /// <param name="records">Набор записей</param>
        /// <param name="isCheckUnique">Проверять запись или нет, если запись,под одинаковым времинем, премет, сенсор и измеряемый параметр есть 
        /// в таблице, запись игнорируется возвращается false</param>
        /// <returns>Состояние успешно ли произошло добавление записи</returns>
        bool addData(string sectionId, List<IDataRecord> records, bool isCheckUnique = false);

        /// <summary>
        /// Получает данные
        /// </summary>
        /// <param name="records">Записи полученные из хранилища (выход)</param>
        /// <param name="filter">Фильтр на записи</param>
        void getData(List<IDataRecord> records, IFindFilter filter);
        /// <summary>
        /// Fills records, like getData, and takes the same filter.
        /// </summary>
        void getLastData(List<IDataRecord> records, IFindFilter filter);

        /// <summary>
        /// Удаляет данные
        /// </summary>
        /// <param name="filter">Фильтр, определяет записи, что будут удалены</param>
        void removeData(IFindFilter filter);


        /// <summary>
        /// Удаляет пики
        /// </summary>
        /// <param name="filter">Фильтр, определяет записи, что будут удалены</param>
        void removePeaks(IFindFilter filter);
    }
}
