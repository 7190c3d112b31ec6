using telrara.Model;
using telrara.Modules;
using telrara.Utils;
namespace telrara.Views
{
	/// <summary>
	/// View module bound to a model and drawn through a screen control.
	/// </summary>
	public interface IView : ITelraraModule
	{
		IModel Model { get; set; }

		/**
         * Связать представление с визуальним контролом, содержащим возможности данного представления
         */
		void linkWithControl(object control);

		string[] getComponentNames();

		/// <summary>
		/// Redraws the view from the current Model.
		/// </summary>
		void update();
	}
}
