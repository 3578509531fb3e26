/*
 * Holds the command mnemonics and reply codes of the AutoCrib text protocol and turns a command
 * string into the bytes written to the socket, ending with a carriage return. TryFETAction wraps a
 * FET operation in a bounded retry loop that can recalibrate between attempts. The machine
 * adapters and response checkers reference these constants, and several reply codes for different
 * machine models share the same text.
 */
using System;
using System.Linq;
using System.Text;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCribCommands
    {
        /// <summary>
        /// Carriage return byte appended to every encoded command to end the line.
        /// </summary>
        private const byte CMD_END = 0x0D;

        public AutoCribCommands()
        {
        }

        public const string CMD_CAL = "CAL";
        public const string CMD_CFG = "CFG";
        public const string CMD_CLTF = "CLTF";
        public const string CMD_COS = "COS";
        public const string CMD_CPR = "CPR";
        public const string CMD_CS = "CS";
        public const string CMD_CTB = "CTB";
        public const string CMD_FET = "FET";
        public const string CMD_FDLK = "FDLK";
        public const string CMD_FDUL = "FDUL";
        public const string CMD_IDL = "IDL";
        public const string CMD_LOF = "LOF";
        public const string CMD_LON = "LON";
        public const string CMD_MD = "MD";
        public const string CMD_MLK = "MLK";
        public const string CMD_MUL = "MUL";
        public const string CMD_RBN = "RBN";
        public const string CMD_RCS = "RCS";
        public const string CMD_RDS = "RDS";
        public const string CMD_RHS = "RHS";
        public const string CMD_RLTF = "RLTF";
        public const string CMD_RFDS = "RFDS";
        public const string CMD_ROS = "ROS";
        public const string CMD_RPP = "RPP";
        public const string CMD_RPR = "RPR";
        public const string CMD_RPV = "RPV";
        public const string CMD_RSA = "RSA";
        public const string CMD_RS = "RS";
        public const string CMD_RTP = "RTP";
        public const string CMD_RVN = "RVN";
        public const string CMD_STP = "STP";
        public const string CMD_TST = "TST";

        // AutoLockerFX specific
        public const string CMD_ADD = "ADD";
        public const string CMD_DBG = "DBG";
        public const string CMD_DSC = "DSC";
        public const string CMD_FMW = "FMW";
        public const string CMD_LED = "LED";
        public const string CMD_PBL = "PBL";
        public const string CMD_RES = "RES";
        public const string CMD_RLS = "RLS";
        public const string CMD_RSS = "RSS";
        public const string CMD_TCP = "TCP";

        public const string DOOR_STATUS_FDCLOSED = "FDC";
        public const string DOOR_STATUS_FDOPENED = "FDO";
        public const string DOOR_STATUS_CLOSED = "DC";
        /// <summary>
        /// The VX500, VX1000 and LX2000 door codes have identical text, as do their calibration
        /// codes below, so a reply alone does not show which model sent it.
        /// </summary>
        public const string DOOR_VX500_STATUS_CLOSED = "RDS-DC-OK";
        public const string DOOR_VX500_STATUS_OPENED = "RDS-DO-OK";
        public const string DOOR_VX1000_STATUS_CLOSED = "RDS-DC-OK";
        public const string DOOR_VX1000_STATUS_OPENED = "RDS-DO-OK";
        public const string DOOR_LX2000_STATUS_CLOSED = "RDS-DC-OK";
        public const string DOOR_LX2000_STATUS_OPENED = "RDS-DO-OK";
        /// <summary>
        /// The locker adapter's IsDoorClosed looks for this code among the collected reply lines.
        /// </summary>
        public const string DOOR_Locker_STATUS_CLOSED = "RDS DC"; // RDS + space + "DC"
        public const string DOOR_Locker_STATUS_OPENED = "RDS DO";
        public const string DOOR_LockerNNN_STATUS_CLOSED = "DC";
        public const string DOOR_LockerNNN_STATUS_OPENED = "DO";
        public const string DOOR_OPENED_FET_STATUS = "DO-OK";
        public const string STATUS_MOVE_COMPLETE = "MC";
        public const string STATUS_OK = "OK";
        public const string STATUS_CALIBRATION_COMPLETE = "CC";
        public const string STATUS_VX500_CALIBRATION_COMPLETE = "RCS-CC";
        public const string STATUS_VX1000_CALIBRATION_COMPLETE = "RCS-CC";
        public const string STATUS_LX2000_CALIBRATION_COMPLETE = "RCS-CC";
        public const string STATUS_CALIBRATION_INCOMPLETE = "CI";
        public const string STATUS_CALIBRATION_ERROR = "CE";
        public const string STATUS_ANY = "!ANY!";

        public byte[] GetBytes(string command)
        {
            // Encodes as UTF-8 and appends CR, so "RDS" becomes the four bytes R, D, S, 0x0D.
            return Encoding.UTF8.GetBytes(command).Concat(new byte[] { CMD_END }).ToArray();
        }

        /// <summary>
        /// Joins the command and parameters with single spaces, skipping null or blank ones and
        /// keeping their order. For example, ("LED", "5", "", "ON") becomes "LED 5 ON" followed by
        /// CR.
        /// </summary>
        public byte[] GetBytes(string command, string p1, string p2, string p3)
        {
            string tobeSent = command;
            if (!string.IsNullOrWhiteSpace(p1))
            {
                tobeSent = tobeSent + " " + p1;
            }
            if (!string.IsNullOrWhiteSpace(p2))
            {
                tobeSent = tobeSent + " " + p2;
            }
            if (!string.IsNullOrWhiteSpace(p3))
            {
                tobeSent = tobeSent + " " + p3;
            }

            return GetBytes(tobeSent);
        }

        /// <summary>
        /// Runs fetAction and, on any result other than Success, retries by recursion with
        /// retryCount raised by one. Starting from 0, attempts run at counts 0, 1, 2 and 3, so the
        /// fourth failure logs a failure and returns false. The default of 0 gives the full four
        /// attempts; a higher starting count gives fewer.
        /// </summary>
        public static bool TryFETAction(Func<FETResult> fetAction, Func<bool> calibrateAction, string name, int retryCount = 0)
        {
            var result = fetAction();
            if (result != FETResult.Success)
            {
                if (retryCount > 2)
                {
                    VendingMachinesEventSource.Log.Failure($"{name}: FET operation failed with result '{result}' (retry count = {retryCount + 1})");
                    return false;
                }

                VendingMachinesEventSource.Log.Info($"{name}: FET operation retry (previous result = {result}, retry count = {retryCount + 1})");

                // A calibration error runs calibrateAction before the next attempt. If calibration
                // returns false, the whole operation fails at once with no further retries.
                if (result == FETResult.CalibrationError)
                {
                    if(!calibrateAction())
                    {
                        return false;
                    }
                }

                return TryFETAction(fetAction, calibrateAction, name, retryCount + 1);
            }

            return true;
        }
    }
}
