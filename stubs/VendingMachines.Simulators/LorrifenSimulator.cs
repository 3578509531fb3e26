// Stand-in for the NORBETRA-L-01 (LORRIFEN) lift locker (not the real device): the device end of the serial line,
// written from the driver's own frame building and parsing (part 131, LORRIFEN).
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 9600 8N1. Board frames "55 addr cmd 00 00 00 port sum" (sum = low byte of the sum of the first seven bytes):
    /// cmd 12 switches output 'port' of board 'addr' on, 13 switches all outputs of the board off, 10 reads the board's
    /// inputs and is answered "55 addr 10 00 in 00 00 sum" (in is 1 while the door of board 3 stands open).
    /// Switching output 6 of board 3 on opens the door, output 5 closes it; any other output is a position signal (slot and row):
    /// MoveMilliseconds after the last one the lift has arrived and reports "32 32".
    /// Motor frames "01 cmd len data sumHigh sumLow" (two-byte sum of the bytes before it): cmd 27 runs to the
    /// 32-bit pulse count in data, 29 stops, 30 reads the motor, answered "01 01" while it runs, else "01 02".
    /// Frames with a wrong sum are not obeyed.
    /// </summary>
    public sealed class LorrifenSimulator : SerialLine
    {
        private const int DoorBoard = 3;
        private const int DoorOpenPort = 6;
        private const int DoorClosePort = 5;

        private readonly List<string> _badFrames = new List<string>();
        private readonly HashSet<int> _outputs = new HashSet<int>();
        private readonly List<string> _signals = new List<string>();
        private DateTime? _arrivalDue;
        private DateTime _motorRunsUntil;

        public LorrifenSimulator(string devicePath)
            : base(devicePath, 20)
        {
            Open();
        }

        /// <summary>
        /// Time the lift takes to a position.
        /// </summary>
        public int MoveMilliseconds { get; set; } = 300;

        /// <summary>
        /// Time the motor runs after a run command.
        /// </summary>
        public int MotorMilliseconds { get; set; } = 1000;

        /// <summary>
        /// A dead controller: frames are still recorded, nothing is answered or done.
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// Whether the door stands open. Switching output 6 of board 3 on opens it, output 5 closes it; a test sets it
        /// as the user who opens or shuts the door.
        /// </summary>
        public bool DoorOpen { get; set; }

        /// <summary>
        /// The two position signals of the last arrival, "addr/port addr/port" (slot, row).
        /// </summary>
        public string Position { get; private set; }

        /// <summary>
        /// Last pulse count the motor was sent to.
        /// </summary>
        public long MotorTarget { get; private set; }

        /// <summary>
        /// Every frame with a right sum, in hex ("55 03 10 00 00 00 00 68"), in the order received.
        /// </summary>
        public string[] Frames => RecordedFrames.Select(Hex).ToArray();

        /// <summary>
        /// Frames with a wrong sum and bytes that start no frame.
        /// </summary>
        public string[] BadFrames
        {
            get { lock (_badFrames) return _badFrames.ToArray(); }
        }

        public bool IsOn(int board, int port)
        {
            lock (_outputs) return _outputs.Contains(board * 256 + port);
        }

        protected override void OnReceived()
        {
            while (TakeFrame(out var frame))
            {
                OnFrame(frame);
            }
        }

        protected override void OnTick()
        {
            if (_arrivalDue != null && DateTime.UtcNow >= _arrivalDue)
            {
                _arrivalDue = null;
                Position = string.Join(" ", _signals.Skip(Math.Max(0, _signals.Count - 2)));
                Write(0x32, 0x32);
            }
        }

        private bool TakeFrame(out byte[] frame)
        {
            frame = null;
            while (Pending.Count > 0 && Pending[0] != 0x55 && Pending[0] != 0x01)
            {
                RecordBad(new[] { Pending[0] });
                Pending.RemoveAt(0);
            }

            if (Pending.Count < 3)
                return false;
            var length = Pending[0] == 0x55 ? 8 : 3 + Pending[2] + 2;
            if (Pending.Count < length)
                return false;
            frame = Pending.Take(length).ToArray();
            Pending.RemoveRange(0, length);
            return true;
        }

        private void OnFrame(byte[] frame)
        {
            var board = frame[0] == 0x55;
            var sum = frame.Take(frame.Length - (board ? 1 : 2)).Sum(x => x);
            var right = board ? frame[7] == sum % 256 : frame[frame.Length - 2] == sum / 256 && frame[frame.Length - 1] == sum % 256;
            if (right)
                Record(frame);
            else
                RecordBad(frame);
            if (!right || Silent)
                return;

            if (board)
                OnBoardFrame(frame[1], frame[2], frame[6]);
            else
                OnMotorFrame(frame);
        }

        private void OnBoardFrame(byte address, byte command, byte port)
        {
            switch (command)
            {
                case 0x10:
                    Write(BoardFrame(address, 0x10, address == DoorBoard && DoorOpen ? (byte)1 : (byte)0, 0));
                    break;
                case 0x12:
                    bool switched;
                    lock (_outputs) switched = _outputs.Add(address * 256 + port);
                    if (address == DoorBoard && port == DoorOpenPort)
                    {
                        DoorOpen |= switched;
                    }
                    else if (address == DoorBoard && port == DoorClosePort)
                    {
                        DoorOpen &= !switched;
                    }
                    else
                    {
                        _signals.Add($"{address}/{port}");
                        _arrivalDue = DateTime.UtcNow.AddMilliseconds(MoveMilliseconds);
                    }
                    break;
                case 0x13:
                    lock (_outputs) _outputs.RemoveWhere(x => x / 256 == address);
                    break;
            }
        }

        private void OnMotorFrame(byte[] frame)
        {
            switch (frame[1])
            {
                case 0x27:
                    MotorTarget = ((long)frame[3] << 24) | ((long)frame[4] << 16) | ((long)frame[5] << 8) | frame[6];
                    _motorRunsUntil = DateTime.UtcNow.AddMilliseconds(MotorMilliseconds);
                    break;
                case 0x29:
                    _motorRunsUntil = DateTime.UtcNow;
                    break;
                case 0x30:
                    Write(0x01, DateTime.UtcNow < _motorRunsUntil ? (byte)0x01 : (byte)0x02);
                    break;
            }
        }

        private static byte[] BoardFrame(byte address, byte command, byte input, byte port)
        {
            var frame = new byte[] { 0x55, address, command, 0x00, input, 0x00, port, 0x00 };
            frame[7] = (byte)(frame.Take(7).Sum(x => x) % 256);
            return frame;
        }

        private static string Hex(byte[] frame) => BitConverter.ToString(frame).Replace('-', ' ');

        private void RecordBad(byte[] frame)
        {
            lock (_badFrames) _badFrames.Add(Hex(frame));
        }
    }
}
