/*
 * Carries a device's identity and host object into CDecoderHelper.isAutorizationAllowed, which
 * sends Group, Type and Code as decimal strings.
 */
using System;

namespace bravobex.Adapters
{
    public class CAutorizationRequestParameters
    {
        public string UID { get; set; }
        public string Serial { get; set; }
        public byte Group { get; set; }
        public byte Type { get; set; }
        public byte Code { get; set; }
        public object HostDevice { get; set; }
        public MELRILIOInterfaceType InterfaceType { get; set; }
    }
}
