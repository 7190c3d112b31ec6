/*
 * Log window for COM port traffic. COM_PORT_NEW_DATA messages go straight to the base log's
 * onMessage, and SHOW_COM_PORT_LOG opens the dialog.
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
using bravobex.Adapters;


namespace bravobex.Views
{
	public class bravobexComPortView : CLogView
	{
		public override void initialize()
		{
			base.initialize();
			MessageBus.subscribeToMessage((int)MELRILIOMessageCode.COM_PORT_NEW_DATA, base.onMessage);
			MessageBus.subscribeToMessage((int)bravobex.Info.BRAVOBEXMessageCode.SHOW_COM_PORT_LOG, onDialogShow);
			// The title is set after the subscriptions, once base initialization has run.
			base.setWindowTitle("COMPortLog");
		}

		#region IASFBase Members
		public override bool isCreatable()
		{
			return true;
		}
		#endregion IASFBase Members


		#region MESSAGE HANDLERS
		public void onDialogShow(object args)
		{
			base.showDialog();
		}
		#endregion MESSAGE_HANDLERS
	}
}
