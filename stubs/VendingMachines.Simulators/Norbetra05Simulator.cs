// Stand-in for the NORBETRA-L-05-2 drawer board (not the real device): answers the driver's frames on a serial line.
namespace VendingMachines.Simulators
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Frames are seven bytes, AA 55 {board address} {b3} {b4} {b5} {b6}, at 9600 8N1:
    /// b3 = 01 opens drawers: b4 b5 b6 a mask of ports 1-24 (low bit of b4 is port 1), or BB nn nn for one port from 25 up,
    /// nn's hex digits reading the decimal port (0x30 is port 30); no reply.
    /// F7 7F 00 00 opens every drawer of the board; no reply.
    /// F8 8F 00 00 reads the drawers: the reply is seven state bytes, bit (port - 1) counted from the low bit of the first
    /// byte, 1 while the drawer is pushed in and 0 while it is pulled out.
    /// An opened drawer stays unlocked until it has been pulled out and pushed in again.
    /// </summary>
    public sealed class Norbetra05Simulator : SerialLine
    {
        public const int FrameLength = 7;
        public const int StateBytes = 7;

        private readonly int[] _boards;
        private readonly object _sync = new object();
        private readonly HashSet<(int Board, int Port)> _unlocked = new HashSet<(int, int)>();
        private readonly HashSet<(int Board, int Port)> _pulledOut = new HashSet<(int, int)>();

        /// <summary>
        /// The boards on the line, by address (default 1 and 2).
        /// </summary>
        public Norbetra05Simulator(string portName, params int[] boards)
            : base(portName, 100)
        {
            _boards = boards.Length == 0 ? new[] { 1, 2 } : boards;
        }

        /// <summary>
        /// False: the boards take frames but answer no read (a cut line).
        /// </summary>
        public bool Answering { get; set; } = true;

        /// <summary>
        /// Every frame received, in order.
        /// </summary>
        public byte[][] Frames => RecordedFrames;

        public Norbetra05Simulator Start()
        {
            Open();
            return this;
        }

        public bool IsUnlocked(int board, int port)
        {
            lock (_sync) return _unlocked.Contains((board, port));
        }

        public bool IsPulledOut(int board, int port)
        {
            lock (_sync) return _pulledOut.Contains((board, port));
        }

        /// <summary>
        /// The user pulls a drawer out; a locked drawer does not move.
        /// </summary>
        public bool PullOut(int board, int port)
        {
            lock (_sync)
            {
                if (!_unlocked.Contains((board, port)))
                    return false;
                _pulledOut.Add((board, port));
                return true;
            }
        }

        /// <summary>
        /// The user pushes a drawer in, and its lock catches it.
        /// </summary>
        public void PushIn(int board, int port)
        {
            lock (_sync)
            {
                if (_pulledOut.Remove((board, port)))
                    _unlocked.Remove((board, port));
            }
        }

        protected override void OnReceived()
        {
            while (Pending.Count >= FrameLength)
            {
                if (Pending[0] != 0xAA || Pending[1] != 0x55)
                {
                    Pending.RemoveAt(0);
                    continue;
                }

                var frame = Pending.Take(FrameLength).ToArray();
                Pending.RemoveRange(0, FrameLength);
                OnFrame(frame);
            }
        }

        private void OnFrame(byte[] frame)
        {
            byte[] reply = null;
            lock (_sync)
            {
                Record(frame);
                var board = frame[2];
                if (!_boards.Contains(board))
                    return;

                if (frame[3] == 0x01)
                {
                    foreach (var port in OpenedPorts(frame))
                        _unlocked.Add((board, port));
                }
                else if (frame[3] == 0xF7 && frame[4] == 0x7F)
                {
                    for (var port = 1; port <= StateBytes * 8; port++)
                        _unlocked.Add((board, port));
                }
                else if (frame[3] == 0xF8 && frame[4] == 0x8F && Answering)
                {
                    reply = new byte[StateBytes];
                    for (var port = 1; port <= StateBytes * 8; port++)
                    {
                        if (!_pulledOut.Contains((board, port)))
                            reply[(port - 1) / 8] |= (byte)(1 << ((port - 1) % 8));
                    }
                }
            }

            if (reply != null)
                Write(reply);
        }

        private static IEnumerable<int> OpenedPorts(byte[] frame)
        {
            if (frame[4] == 0xBB)
            {
                yield return int.Parse(frame[5].ToString("X2"));
                yield break;
            }

            var mask = frame[4] | (frame[5] << 8) | (frame[6] << 16);
            for (var port = 1; port <= 24; port++)
            {
                if ((mask & (1 << (port - 1))) != 0)
                    yield return port;
            }
        }
    }
}
