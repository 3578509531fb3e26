// Stand-in for the Ahno smart lock boards (not the real device): the device end of the serial line, written from the
// adapter's own frame building and parsing (part 082).
namespace VendingMachines.Simulators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 19200 8N1. Frames "57 4B 4C 59 len cabinet cmd data... xor": len counts the whole frame, xor is the XOR of every byte
    /// before it. Commands carry (drawer board, lock index): F2 releases the lock, F4 reads it; both are answered with the
    /// lock's status "57 4B 4C 59 0C cabinet cmd drawer lock 00 locked xor" (locked 1, else 0). Lock 21 is the drawer's
    /// magnet lock and reed switch: released, the drawer opens; pushed back in, it locks again. Locks 1..20 are the
    /// compartments fitted in a drawer; a released one stays open until the user shuts its lid. An index with no lock fitted
    /// reads unlocked. A drawer board that is not there, or another cabinet's address, answers nothing; frames with a
    /// wrong XOR are not obeyed.
    /// </summary>
    public sealed class AhnoSmartLockSimulator : SerialLine
    {
        public const byte DrawerLock = 21;
        private static readonly byte[] Start = { 0x57, 0x4B, 0x4C, 0x59 };

        private readonly byte _cabinetId;
        private readonly Dictionary<byte, HashSet<byte>> _fitted = new Dictionary<byte, HashSet<byte>>();
        private readonly HashSet<(byte, byte)> _released = new HashSet<(byte, byte)>();
        private readonly HashSet<(byte, byte)> _jammed = new HashSet<(byte, byte)>();

        public AhnoSmartLockSimulator(string devicePath, byte cabinetId = 1)
            : base(devicePath, 20, 19200)
        {
            _cabinetId = cabinetId;
            Open();
        }

        /// <summary>
        /// Replies still to be sent with a wrong XOR (line noise).
        /// </summary>
        public int CorruptReplies { get; set; }

        /// <summary>
        /// Every frame with a right XOR, in hex ("57 4B 4C 59 0A 01 F2 02 15 9D"), in the order received.
        /// </summary>
        public string[] Frames => RecordedFrames.Select(x => BitConverter.ToString(x).Replace('-', ' ')).ToArray();

        /// <summary>
        /// Fits a drawer board at the address with compartment locks at the given indexes (1..20).
        /// </summary>
        public AhnoSmartLockSimulator AddDrawer(byte drawer, params byte[] compartments)
        {
            lock (_fitted) _fitted[drawer] = new HashSet<byte>(compartments) { DrawerLock };
            return this;
        }

        /// <summary>
        /// A lock whose bolt is stuck: release commands leave it locked.
        /// </summary>
        public void Jam(byte drawer, byte lockIndex)
        {
            lock (_fitted) _jammed.Add((drawer, lockIndex));
        }

        public bool IsUnlocked(byte drawer, byte lockIndex)
        {
            lock (_fitted) return _released.Contains((drawer, lockIndex));
        }

        /// <summary>
        /// The user shuts the compartment's lid, or pushes the drawer in (lock 21), and it locks.
        /// </summary>
        public void PushBack(byte drawer, byte lockIndex)
        {
            lock (_fitted) _released.Remove((drawer, lockIndex));
        }

        public static byte Xor(IEnumerable<byte> bytes) => bytes.Aggregate((byte)0, (x, y) => (byte)(x ^ y));

        protected override void OnReceived()
        {
            while (TakeFrame(out var frame))
            {
                if (frame[frame.Length - 1] != Xor(frame.Take(frame.Length - 1)))
                    continue;
                Record(frame);
                if (frame.Length >= 10 && frame[5] == _cabinetId && (frame[6] == 0xF2 || frame[6] == 0xF4))
                    OnLockCommand(frame[6], frame[7], frame[8]);
            }
        }

        private bool TakeFrame(out byte[] frame)
        {
            frame = null;
            while (Pending.Count > 0 && !Pending.Take(Start.Length).SequenceEqual(Start.Take(Math.Min(Pending.Count, Start.Length))))
            {
                Pending.RemoveAt(0);
            }

            if (Pending.Count < 5)
                return false;
            var length = Math.Max((int)Pending[4], 5);
            if (Pending.Count < length)
                return false;
            frame = Pending.Take(length).ToArray();
            Pending.RemoveRange(0, length);
            return true;
        }

        private void OnLockCommand(byte command, byte drawer, byte lockIndex)
        {
            bool locked;
            lock (_fitted)
            {
                if (!_fitted.TryGetValue(drawer, out var locks))
                    return;
                if (command == 0xF2 && locks.Contains(lockIndex) && !_jammed.Contains((drawer, lockIndex)))
                    _released.Add((drawer, lockIndex));
                locked = locks.Contains(lockIndex) && !_released.Contains((drawer, lockIndex));
            }

            var reply = Start.Concat(new byte[] { 12, _cabinetId, command, drawer, lockIndex, 0x00, (byte)(locked ? 1 : 0) }).ToList();
            reply.Add(Xor(reply));
            if (CorruptReplies > 0)
            {
                CorruptReplies--;
                reply[reply.Count - 1] ^= 0xFF;
            }
            Write(reply.ToArray());
        }
    }
}
