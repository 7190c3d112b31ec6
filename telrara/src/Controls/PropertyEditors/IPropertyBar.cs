using System.Windows;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// A container for the category panels.
	/// </summary>
	public interface IPropertyBar
	{
		/// <summary>
		/// Добавляет панель категории
		/// </summary>
		/// <param name="panel">Ссылка на панель категории</param>
		void addCategoryPanel(UIElement panel);

		/// <summary>
		/// Очищает панель панелей категорий
		/// </summary>
		void clear();
	}
}
