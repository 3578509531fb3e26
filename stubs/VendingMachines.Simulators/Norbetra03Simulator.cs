// Stand-in for the NORBETRA-L-03 tool locker board (not the real device), written from the driver's own frame code (part 032).
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// The locker board on the device end of a serial line (9600 8N1). Every command is 8 bytes: 55, address 01, code, three
    /// zero bytes, port, and the low byte of the sum of the first seven. Codes: 10 reads the door (answered 55 01 10 SS 00 00 00 CS,
    /// SS 00 closed, 01 open), 12 switches a port on, 11 switches it off, 13 switches all off. Ports 1..10 select the column and
    /// 11..14 the row of a position: a column and a row switched on together move the picker there, and "22" (32 32) is sent when
    /// it arrives; a repeat of the same move while it runs is the same move. Port 16 (0x10) is the door lock: switched on, it
    /// releases the door, which the user then opens and closes again (closing latches it). Frames with a wrong checksum are
    /// dropped.
    /// </summary>
    public class Norbetra03Simulator : SerialLine
    {
        private const byte Header = 0x55;
        private const byte ReadDoorCode = 0x10;
        private const byte OffCode = 0x11;
        private const byte OnCode = 0x12;
        private const byte AllOffCode = 0x13;
        private const byte DoorLockPort = 0x10;

        private readonly object _sync = new object();
        private int _column;
        private string _target;
        private int _move;
        private Timer _moveTimer;

        public Norbetra03Simulator(string devicePath)
            : base(devicePath, 200)
        {
            Open();
        }

        /// <summary>
        /// Where the picker stands, as the driver's position table names it ("02-03": row 2, column 3), or null before any move.
        /// </summary>
        public string Position { get; private set; }

        public bool Moving => _target != null;

        public int MoveMilliseconds { get; set; } = 300;

        /// <summary>
        /// False: the picker does not move (a jammed motor), so no "22" comes.
        /// </summary>
        public bool AnswerMoves { get; set; } = true;

        /// <summary>
        /// False: door reads go unanswered.
        /// </summary>
        public bool AnswerDoorReads { get; set; } = true;

        public bool DoorOpen { get; private set; }

        /// <summary>
        /// The lock has let the door go since it was last closed.
        /// </summary>
        public bool DoorReleased { get; private set; }

        /// <summary>
        /// Frames with a wrong checksum (or cut short by the next header), dropped unanswered.
        /// </summary>
        public int RejectedFrames { get; private set; }

        /// <summary>
        /// Every well-formed frame received, in order.
        /// </summary>
        public byte[][] Frames => RecordedFrames;

        /// <summary>
        /// The user pulls the door open; only a released door opens.
        /// </summary>
        public bool OpenDoorByUser()
        {
            lock (_sync)
            {
                if (DoorReleased) DoorOpen = true;
                return DoorOpen;
            }
        }

        /// <summary>
        /// The user pushes the door shut and it latches.
        /// </summary>
        public void CloseDoorByUser()
        {
            lock (_sync)
            {
                DoorOpen = false;
                DoorReleased = false;
            }
        }

        /// <summary>
        /// Writes raw bytes to the driver, as line noise or a garbled reply would reach it.
        /// </summary>
        public void Send(params byte[] bytes) => Write(bytes);

        public static byte Checksum(IEnumerable<byte> body) => (byte)(body.Take(7).Sum(x => x) % 256);

        protected override void OnReceived()
        {
            lock (_sync)
            {
                while (Pending.Count > 0)
                {
                    if (Pending[0] != Header)
                    {
                        Pending.RemoveAt(0);
                        continue;
                    }

                    if (Pending.Count < 8)
                        return;

                    var frame = Pending.Take(8).ToArray();
                    if (frame[7] != Checksum(frame))
                    {
                        RejectedFrames++;
                        Pending.RemoveAt(0);
                        continue;
                    }

                    Pending.RemoveRange(0, 8);
                    Record(frame);
                    Handle(frame);
                }
            }
        }

        private void Handle(byte[] frame)
        {
            var port = frame[6];
            switch (frame[2])
            {
                case ReadDoorCode:
                    if (AnswerDoorReads)
                    {
                        var reply = new byte[] { Header, frame[1], ReadDoorCode, (byte)(DoorOpen ? 0x01 : 0x00), 0x00, 0x00, 0x00, 0x00 };
                        reply[7] = Checksum(reply);
                        Send(reply);
                    }
                    break;
                case OnCode:
                    if (port == DoorLockPort)
                        DoorReleased = true;
                    else if (port >= 1 && port <= 10)
                        _column = port;
                    else if (port >= 11 && port <= 14 && _column != 0)
                        MoveTo($"{port - 10:00}-{_column:00}");
                    break;
                case OffCode:
                    break;
                case AllOffCode:
                    _target = null;
                    _column = 0;
                    break;
            }
        }

        private void MoveTo(string target)
        {
            _column = 0;
            if (!AnswerMoves || target == _target)
                return;

            _target = target;
            var move = ++_move;
            _moveTimer = new Timer(_ =>
            {
                lock (_sync)
                {
                    if (move != _move || _target != target)
                        return;
                    _target = null;
                    Position = target;
                }
                Send(0x32, 0x32);
            }, null, MoveMilliseconds, Timeout.Infinite);
        }

        public override void Dispose()
        {
            _moveTimer?.Dispose();
            base.Dispose();
        }
    }
}
