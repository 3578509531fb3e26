using System;
using System.IO.Ports;
using System.Linq;

namespace TorvaNia.Installer.Common
{
    /// <summary>
    /// Field rules of the install settings.
    /// </summary>
    public static class CommonValidation
    {
        public static bool IsValueSet(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Digits only, surrounding blanks ignored.
        /// </summary>
        public static bool IsNumber(string value)
        {
            return IsValueSet(value) && value.Trim().All(char.IsDigit);
        }

        /// <summary>
        /// Accepts "COMn" (any case) or "n", and the port must exist on this machine.
        /// </summary>
        public static bool IsValidComPort(string value)
        {
            if (!IsValueSet(value))
            {
                return false;
            }

            var port = value.Trim().ToUpper();
            if (IsNumber(port))
            {
                port = "COM" + port;
            }
            else if (!port.StartsWith("COM") || !IsNumber(port.Substring(3)))
            {
                return false;
            }

            return SerialPort.GetPortNames().Any(p => string.Equals(p, port, StringComparison.OrdinalIgnoreCase));
        }
    }
}
