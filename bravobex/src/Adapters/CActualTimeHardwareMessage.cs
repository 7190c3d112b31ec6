/*
 * Fills the {time} placeholder of MessageTemplate with a DateTime encoded by
 * AdaptersCommonFunctions; input that is not a DateTime, or an empty template, leaves
 * MessageString unchanged.
 */
namespace bravobex.Adapters {
    public class CActualTimeHardwareMessage : CHardwareMessage {
        public override void actualize(object obj) {
            if (!(obj is System.DateTime)) return;

            string message = MessageTemplate;
            if (string.IsNullOrEmpty(message)) return;

            string date_string = AdaptersCommonFunctions.encodeTimeString((System.DateTime)obj);

            MessageString = message.Replace("{time}", date_string);
        }
    } //end of CActualTimeHardwareMessage class
} //end of bravobex.Adapters
