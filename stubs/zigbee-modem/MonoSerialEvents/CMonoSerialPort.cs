// Stand-in for the ZigBee modem device (stubs/zigbee-modem), port side, used by the tests only.
// Mono's SerialPort differs from .NET's in two ways the adapters rely on: it declares
// DataReceived but never raises it (.NET's serial event thread raises it whenever bytes are
// waiting), and its ReadExisting blocks until a byte arrives when none is waiting (.NET's returns
// ""). enable() patches both (Harmony): every SerialPort.Open gets a thread raising DataReceived,
// and ReadExisting on an empty buffer returns "". Where the runtime is not Mono, it does nothing.
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using HarmonyLib;

namespace zigbee_modem
{
    public static class CMonoSerialPort
    {
        private static Harmony _harmony;

        private static readonly MethodInfo _raise = typeof(SerialPort).GetMethod("OnDataReceived",
            BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);

        public static void enable()
        {
            if (_harmony != null || Type.GetType("Mono.Runtime") == null || _raise == null)
                return;

            _harmony = new Harmony("zigbee-modem.mono-serial-port");
            _harmony.Patch(typeof(SerialPort).GetMethod("Open"),
                postfix: new HarmonyMethod(typeof(CMonoSerialPort).GetMethod("afterOpen", BindingFlags.NonPublic | BindingFlags.Static)));
            _harmony.Patch(typeof(SerialPort).GetMethod("ReadExisting"),
                prefix: new HarmonyMethod(typeof(CMonoSerialPort).GetMethod("beforeReadExisting", BindingFlags.NonPublic | BindingFlags.Static)));
        }

        private static bool beforeReadExisting(SerialPort __instance, ref string __result)
        {
            if (__instance.IsOpen && __instance.BytesToRead > 0)
                return true;
            __result = "";
            return false;
        }

        private static void afterOpen(SerialPort __instance)
        {
            SerialPort port = __instance;
            object[] args = { Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null) };

            Thread thread = new Thread(() =>
            {
                while (port.IsOpen)
                {
                    try
                    {
                        if (port.BytesToRead > 0)
                            _raise.Invoke(port, args);
                    }
                    catch (Exception)
                    {
                    }
                    Thread.Sleep(10);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
