/*
 * Static helpers that check and normalize arguments for AutoLockerFX text commands. Operation
 * names are matched against fixed lists without regard to case and returned upper-cased. Numeric
 * parameters must parse to between 1 and a per-parameter maximum, or be ALL. Every rejection
 * throws an Exception naming the offending value.
 */
using System;
using System.Collections.Generic;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoLockerFXParser
    {
        private static readonly string ALL_PARAMETER = "ALL";
        /// <summary>
        /// Also the base of the PBL list, which adds NOP to a copy so this static list stays
        /// unchanged.
        /// </summary>
        private static readonly List<string> LEDOperations = new List<string> { "OFF", "GON", "RON", "AON", "GFB", "RFB", "AFB", "GSB", "RSB", "ASB" };
        private static readonly List<string> ADDOperations = new List<string> { "SEQ", "RST", "SET", "CHG" };
        private static readonly List<string> TCPOperations = new List<string> { "IP", "DHCP ON", "DHCP OFF", "HOST", "GET" };

        public static string GetLEDOperation(string operationType)
        {
            OperationValidation(LEDOperations, operationType, "LED operation");

            return operationType.ToUpper();
        }

        public static string GetPBLOperation(string operationType)
        {
            var operations = new List<string>(LEDOperations) { "NOP" };
            OperationValidation(operations, operationType, "PBL operation");

            return operationType.ToUpper();
        }

        public static string GetADDOperation(string operationType)
        {
            OperationValidation(ADDOperations, operationType, "ADD operation");

            return operationType.ToUpper();
        }

        public static string GetTCPOperation(string operationType)
        {
            OperationValidation(TCPOperations, operationType, "TCP operation");

            return operationType.ToUpper();
        }

        public static string GetLEDPosition(string position)
        {
            // Accepts 1–9 or ALL in any case and returns the text upper-cased, e.g. all becomes
            // ALL.
            BasicParameterValidation(position, "LED position", 9);

            return position.ToUpper();
        }

        public static string GetAddress(string address)
        {
            BasicParameterValidation(address, "box address", 126);

            // Numbers are padded to three digits, e.g. 7 becomes 007; ALL is already three
            // characters long and is only upper-cased.
            return address.PadLeft(3, '0').ToUpper();
        }

        public static string GetAddress(int address)
        {
            if (address < 1 || address > 126)
            {
                throw new Exception($"Invalid AutoLockerFx address '{address}'");
            }
            // Same range as the string overload, e.g. 42 becomes 042.
            return address.ToString().PadLeft(3, '0');
        }

        public static string GetRSSPosition(string position)
        {
            if (string.IsNullOrWhiteSpace(position))
            {
                throw new Exception($"Invalid AutoLockerFx position {position}");
            }
            else if (int.TryParse(position, out int addr))
            {
                if (addr < 1 || addr > 9)
                {
                    throw new Exception($"Invalid AutoLockerFx position {position} (valid range is 1 - 9)");
                }
                // A valid number is returned exactly as written, e.g. 05 stays 05; last in any
                // case is normalized to Last.
                return position;
            }
            else if (position.ToUpper() != "LAST")
            {
                throw new Exception($"Invalid AutoLockerFx position {position}");
            }
            return "Last";
        }

        #region Validations
        private static void OperationValidation(List<string> validOperations, string operation, string name)
        {
            if (string.IsNullOrWhiteSpace(operation) ||
                   !validOperations.Contains(operation.ToUpper()))
            {
                throw new Exception("Invalid AutoLockerFx " + name + " '" + operation + "'");
            }
        }

        private static void BasicParameterValidation(string parameter, string name, int maxValue)
        {
            // Rejects empty text and anything that is neither an integer nor ALL. For ALL the
            // failed parse leaves 0, which the range check below lets through.
            if (string.IsNullOrWhiteSpace(parameter) ||
               (!int.TryParse(parameter, out var ledPosition) &&
               parameter.ToUpper() != ALL_PARAMETER))
            {
                throw new Exception("Invalid AutoLockerFx " + name + " '" + parameter + "'");
            }

            if (parameter.ToUpper() != ALL_PARAMETER && ledPosition < 1 || ledPosition > maxValue)
            {
                throw new Exception("Invalid AutoLockerFx " + name + " '" + parameter + "'");
            }
        }
        #endregion
    }
}
