using telrara.Objects;
namespace telrara.Model
{
	/// <summary>
	/// Курсор позволяет обьединить взаимодействие между множеством компонентов
	/// Т.е если выбрать одну компонент через курсор, то все остальные компоненты про это узнают
	/// </summary>
	public interface ICursor
	{
		/// <summary>
		/// Объект что выбран
		/// </summary>
		IObject Object { get; set; }
	}
}
