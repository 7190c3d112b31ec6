/*
 * File-name view that adds only the isCreatable override to its base.
 */
using telrara;
using telrara.Buses;
using telrara.Controls;
using telrara.Objects;
using telrara.Views;
using bravobex.Objects;



namespace bravobex.Views
{
	public class bravobexFileNameView : CFileNameView
	{
		public override void initialize()
		{
			base.initialize();
		}


		#region BASE OVERRIDES
		public override bool isCreatable()
		{
			return true;
		}
		#endregion BASE OVERRIDES
		

	}
}
