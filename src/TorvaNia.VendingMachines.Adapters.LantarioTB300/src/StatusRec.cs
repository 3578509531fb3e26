/*
 * Holds one decoded machine status for a single serial number. ParseFromResponse checks that a
 * response has type "state" and keeps it as DataRoot. Parse then picks the StateResponseContent
 * whose serial number matches and copies its firmware state, input and output words, dispensing
 * step and counter into flat properties. Callers build a fresh record for each response, so the
 * fields keep their -1 or null defaults when no content matches. IsOKState and ToString read the
 * stored content afterwards.
 */
namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    using System;
    using System.Linq;

    using Eldatix.TorvaNia.VendingMachines.CrossCutting;

    using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

    internal class StatusRec
    {
        private long _serialNo;

        /// <summary>
        /// -1 means no matching status has been parsed; ClearState resets to the same value.
        /// </summary>
        public int State { get; private set; } = -1;

        public int DispensingStep { get; private set; } = -1;

        public long DispensingCount { get; private set; }

        public bool? DoorOpened { get; private set; }

        public bool? RoloOn { get; private set; }

        public string D1 { get; private set; }

        public string D2 { get; private set; }

        public TBState Data { get; private set; }

        public TbDataRoot DataRoot { get; private set; }

        public long Module { get; private set; }

        /// <summary>
        /// True when the last parsed response had no content for this serial number; the other
        /// properties are then left untouched.
        /// </summary>
        public bool NoMatchingSerialNo { get; private set; }

        public StatusRec(long serialNo)
        {
            _serialNo = serialNo;
        }

        public bool IsDoorOpened => DoorOpened.GetValueOrDefault();

        /// <summary>
        /// Checks only the Type value; callers use it to avoid the exceptions that
        /// ParseFromResponse throws.
        /// </summary>
        public static bool IsStateValid(TbDataRoot stateResponse)
        {
            return stateResponse != null && string.Equals(stateResponse.Type.Value, "state");
        }

        public void ParseFromResponse(TbDataRoot stateResponse)
        {
            if (stateResponse == null) throw new Exception("LantarioTB300Adapter: state parse error - state not set.");

            if (!string.Equals(stateResponse.Type.Value, "state")) throw new Exception($"LantarioTB300Adapter: Incorrect status response type: {stateResponse.Type}.");

            DataRoot = stateResponse;
            Parse();
        }

        /// <summary>
        /// Returns false while Data is null, that is, until a matching content has been parsed.
        /// Idle is always accepted; Sleep only when allowSleepState is true.
        /// </summary>
        public bool IsOKState(bool allowSleepState)
        {
            if (Data == null)
            {
                return false;
            }

            if (Data.States.Fw == (int)Commands.ModuleStateCmd.Idle)
            {
                return true;
            }

            if (allowSleepState && Data.States.Fw == (int)Commands.ModuleStateCmd.Sleep)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            if (DataRoot == null)
            {
                return "-";
            }

            var contents = DataRoot.Get<StateResponseContent>();
            if (contents == null)
            {
                return "-";
            }

            // SingleOrDefault throws if two contents carry this serial number, whereas Parse takes
            // the first. A content with no serial value never equals _serialNo here.
            var tbState = contents.SingleOrDefault(x => x.SerialNo.Value == _serialNo);
            if (tbState == null)
            {
                return "-";
            }

            return $"[{tbState.SerialNo.Value}] {tbState.States.Fw}/{tbState.States.Input}/{tbState.States.Output}/{tbState.States.Step}/{tbState.CmdErr}";
        }

        private void Parse()
        {
            var contents = DataRoot.Get<StateResponseContent>();

            var tbState = contents.FirstOrDefault(x => x.SerialNo.Value.HasValue && x.SerialNo.Value.Value == _serialNo);

            NoMatchingSerialNo = tbState == null;
            if (tbState == null)
            {
                return;
            }

            // The state is cleared only after a match, so a response for another serial number
            // does not wipe the values.
            ClearState();

            Data = tbState;
            // Without a module value, Module stays at the -1 set by ClearState.
            if (Data.Module.Value.HasValue)
            {
                Module = Data.Module.Value.Value;
            }

            State = Data.States.Fw;
            D1 = Data.States.Input.ToString();
            D2 = Data.States.Output.ToString();
            DispensingStep = Data.States.Step;
            DispensingCount = Data.Counter;

            // Door and Rolo are bit flags in the input word; an input with only the Door bit set
            // gives DoorOpened true and RoloOn false.
            DoorOpened = ((InputState)Data.States.Input).HasFlag(InputState.Door);
            RoloOn = ((InputState)Data.States.Input).HasFlag(InputState.Rolo);
        }

        private void ClearState()
        {
            State = -1;
            DispensingStep = -1;
            DispensingCount = 0;
            DoorOpened = null;
            RoloOn = null;
            D1 = null;
            D2 = null;

            Module = -1;
            Data = null;
        }
    }
}
