/*
 * Status bar view that shows SHOW_STATUS_MESSAGE notifications.
 */
using System.Windows;
using System.Windows.Controls;

using telrara;
using telrara.Buses;
using telrara.Controls;
using telrara.Objects;
using telrara.Views;
using bravobex.Views;
using bravobex.Objects;


namespace bravobex.Views
{
	public class bravobexStatusBarMessageView : CStatusBarMessageView
	{
		public override void initialize()
		{
			base.initialize();

			addComponentName("txtStatusBarLog");
			MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.SHOW_STATUS_MESSAGE, onStatusMessage);
		}


		#region IASFBase Members
		public override bool isCreatable()
		{
			return true;
		}
		#endregion IASFBase Members

		#region MESSAGE HANDLERS
		private void onStatusMessage(object args)
		{
			// The text comes from the "status_message" bus parameter, not from args. If that
			// parameter is absent, the message is ignored.
			if (ParameterBus.isParameterExists("status_message") == false)
				return;
			string message = ParameterBus.getParameter<string>("status_message");
			this.onMessage(message);
		}
		#endregion MESSAGE_HANDLERS
	}
}
