using System.Collections.Generic;

namespace telrara.Objects
{
    /// <summary>
    /// Интерфейс доступа к информации о свойстве объекта, представляющему собой набор элементов и выбранный из них
    /// </summary>
    public interface IListSelectProperty
    {
        /// <summary>
        /// SelectedIndex points into Items; the interface does not say how "no selection" is shown.
        /// </summary>
        List<string> Items { get; set; }
        int SelectedIndex { get; set; }
    }
}
