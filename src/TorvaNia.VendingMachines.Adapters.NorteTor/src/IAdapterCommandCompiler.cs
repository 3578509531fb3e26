namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    /// <summary>
    /// Turns a command with readable markers ("&lt;SOH&gt;") into the text sent to the device and a
    /// received buffer back into marked text.
    /// </summary>
    public interface IAdapterCommandCompiler
    {
        string CompileForDevice(string command);

        string DecompileFromDevice(byte[] response, int length);
    }

    /// <summary>
    /// Receives the adapter's test output when a test harness sets one.
    /// </summary>
    public interface ITestLogger
    {
    }

    /// <summary>
    /// Value of the OUTPUT command's flag: 1 switches the output on, 0 off.
    /// </summary>
    internal enum ASK200OutputState
    {
        Off = 0,
        On = 1,
        OFF = Off,
        ON = On,
    }
}
