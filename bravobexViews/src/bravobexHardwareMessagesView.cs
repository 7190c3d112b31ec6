/*
 * Feeds NEW_HARDWARE_EVENT messages into the base log and formats each one as a single line of
 * text.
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
	/// <summary>
	/// Log of hardware events; the dialog opens on SHOW_HARDWARE_MESSAGE_LOG.
	/// </summary>
	public class bravobexHardwareMessagesView : CLogView
	{
		public override void initialize()
		{
			base.initialize();
			// The message object arrives through the base onMessage, which is expected to call
			// messageToString.
			MessageBus.subscribeToMessage((int)MELRILIOMessageCode.NEW_HARDWARE_EVENT, base.onMessage);
			MessageBus.subscribeToMessage((int)bravobex.Info.BRAVOBEXMessageCode.SHOW_HARDWARE_MESSAGE_LOG, onDialogShow);
			base.setWindowTitle("HardwareMessagesLog");
		}


		#region IASFBase Members
		public override bool isCreatable()
		{
			return true;
		}
		#endregion IASFBase Members


		#region MESSAGE HANDLERS
		/// <summary>
		/// Produces "EventTime: Description" for an IHardwareEvent and null for any other object,
		/// so non-hardware messages yield no text.
		/// </summary>
		protected override string messageToString(object message)
		{
			IHardwareEvent hdMessage = message as IHardwareEvent;
			if (hdMessage == null)
				return null;
			return hdMessage.EventTime.ToString() + ": " + hdMessage.Description;
		}

		public void onDialogShow(object args)
		{
			base.showDialog();
		}
		#endregion MESSAGE_HANDLERS
	}
}
