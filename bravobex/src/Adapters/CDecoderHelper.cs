/*
 * Static helpers for device decoding: building authorization queries, formatting command headers
 * and checking identification data. Each isAutorizationAllowed overload fills a CQuery with the
 * AUTORIZE_DEVICE code and the device identity, then sends it on the message bus as a QUERY. It
 * reads autorization_result back from the same query object, so the answer is whatever a bus
 * handler stored there before sendMessage returned.
 */
using telrara.Buses;
using telrara.Executors;

using System;


namespace bravobex.Adapters {
    public class CDecoderHelper {
        public static IHardwareAdaptersOwner AdaptersOwner { get; set; }

        public static bool isAutorizationAllowed(CAutorizationRequestParameters parameters) {
            CQuery query = new CQuery();
            query.OperationCode = (int)MELRILIOQueryCode.AUTORIZE_DEVICE;

            query.setParameter("uid", parameters.UID);
            query.setParameter("serial_number", parameters.Serial);

            // Byte fields go out as decimal strings, so a Group of 10 becomes "10".
            query.setParameter("device_group", parameters.Group.ToString());
            query.setParameter("device_type", parameters.Type.ToString());
            query.setParameter("device_code", parameters.Code.ToString());

            query.setParameter("host_object", parameters.HostDevice);

            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);

            bool result = query.getParameter<bool>("autorization_result");
            return result;
        }

        public static bool isAutorizationAllowed(object host_object, string uid, string serial, string group, string type, string code) {
            CQuery query = new CQuery();
            query.OperationCode = (int)MELRILIOQueryCode.AUTORIZE_DEVICE;

            query.setParameter("uid", uid);
            query.setParameter("serial_number", serial);

            query.setParameter("device_group", group);
            query.setParameter("device_type", type);
            query.setParameter("device_code", code);

            query.setParameter("host_object", host_object);

            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);

            bool result = query.getParameter<bool>("autorization_result");
            return result;
        }

        /// <summary>
        /// This overload sets no host_object parameter.
        /// </summary>
        public static bool isAutorizationAllowed(string uid, string serial, string group, string type, string code) {
            CQuery query = new CQuery();
            query.OperationCode = (int)MELRILIOQueryCode.AUTORIZE_DEVICE;

            query.setParameter("uid", uid);
            query.setParameter("serial_number", serial);

            query.setParameter("device_group", group);
            query.setParameter("device_type", type);
            query.setParameter("device_code", code);

            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);

            bool result = query.getParameter<bool>("autorization_result");
            return result;
        }

        public static string createCommandHeader(int command_code, int flags) {
            // Each value is written as at least two uppercase hex digits: code 26 and flags 3 give
            // "1A03", while a value of 300 widens to "12C".
            return command_code.ToString("X2") + flags.ToString("X2");
        }

        public static void parseDeviceIdentificationMemoryPage(object device, byte[] data) {
            if (device == null) return;

            // Requires at least 8 bytes: four single-byte fields followed by two 16-bit values
            // read with BitConverter in the platform's byte order.
            if (data == null || data.Length < 4 + 2 + 2) return;

            int parser_position = 0;

            int controller_memory_address = data[parser_position++];
            int controller_version_minor = data[parser_position++];
            int controller_version_major = data[parser_position++];
            int controller_configuration_flags = data[parser_position++];
            int controller_uid = BitConverter.ToUInt16(data, parser_position); parser_position += 2;
            int controller_serial_number = BitConverter.ToUInt16(data, parser_position); parser_position += 2;
        }

        public static string getChannelType(object device) {
            return "ZIGBee";
        }


        public static void checkNeedGetExtendedInfo(IOCTopologyTableRecord record) {
            // Extended info is requested only for records without a device; the record itself must
            // not be null.
            if (record.Device == null) {
                record.IsNeedGetExtendedInfo = true;
                return;
            }

            record.IsNeedGetExtendedInfo = false;
        }
    }
}
