using System.Windows;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// A container for the property editors of one category.
	/// </summary>
	public interface ICategoryPanel
	{
		/// <summary>
		/// Добавляет элемент панели
		/// </summary>
		/// <param name="propertyEditor">Ссылка на элемент</param>
		void addPropertyEditor(UIElement propertyEditor);

		/// <summary>
		/// Очищает панель категории
		/// </summary>
		void clear();
	}
}
