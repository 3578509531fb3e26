using System;
using System.IO.Ports;
using System.Threading;

/// <summary>
/// Mono's SerialPort never raises DataReceived. On Unix a background thread calls the driver's own handler whenever more
/// bytes are waiting, as the event would, until the port is closed; on Windows the event is used as before. Linked into
/// the serial drivers 032, 107 and 131 and the Ahno (082) and Signifi (086) adapters.
/// </summary>
internal static class SerialDataReceivedWatch
{
    public static void Start(SerialPort port, SerialDataReceivedEventHandler handler)
    {
        if (Environment.OSVersion.Platform == PlatformID.Unix)
        {
            new Thread(() => Watch(port, handler)) { IsBackground = true }.Start();
        }
    }

    private static void Watch(SerialPort port, SerialDataReceivedEventHandler handler)
    {
        var seen = 0;
        while (port.IsOpen)
        {
            try
            {
                if (port.BytesToRead > seen)
                {
                    handler(port, null);
                }

                seen = port.BytesToRead;
            }
            catch (Exception)
            {
                // A send discarded the waiting bytes, or the port was closed, while they were read.
                seen = 0;
            }

            Thread.Sleep(10);
        }
    }
}
