using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Eldatix.TorvaNia.Integration.Accessories.Infrastructure
{
    /// <summary>
    /// Reads what keyboard-wedge readers (card readers, scanners) type, whichever window has the
    /// focus: a hidden message window receives the keyboards' raw input, and each run of keys ended
    /// by Enter is handed to OnKeySequenceEntered while scanning is enabled. Raw input exists on
    /// Windows only; elsewhere the window is ready at once and no keys arrive.
    /// </summary>
    public sealed class KeyListeningWindow : IDisposable
    {
        public delegate void KeySequenceEnteredDelegate(string keyText);

        public KeySequenceEnteredDelegate OnKeySequenceEntered;

        private readonly StringBuilder _buffer = new StringBuilder();
        private readonly object _sync = new object();
        private RawInputWindow _window;

        public bool IsInitialized { get; private set; }

        public bool SetScanningEnabled { get; set; }

        public Task StartAsync()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                IsInitialized = true;
                return Task.CompletedTask;
            }

            var started = new TaskCompletionSource<bool>();
            var thread = new Thread(() =>
            {
                try
                {
                    _window = new RawInputWindow(this);
                    IsInitialized = true;
                    started.SetResult(true);
                    Application.Run();
                }
                catch (Exception exception)
                {
                    started.TrySetException(exception);
                }
            }) { IsBackground = true, Name = nameof(KeyListeningWindow) };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return started.Task;
        }

        public void ClearBuffer()
        {
            lock (_sync)
            {
                _buffer.Clear();
            }
        }

        /// <summary>
        /// One key pressed (a virtual-key code): digits and letters are kept, Enter ends the sequence.
        /// </summary>
        internal void KeyDown(int virtualKey)
        {
            string sequence = null;
            lock (_sync)
            {
                if (virtualKey == 0x0D)
                {
                    sequence = _buffer.ToString();
                    _buffer.Clear();
                }
                else if ((virtualKey >= 0x30 && virtualKey <= 0x39) || (virtualKey >= 0x41 && virtualKey <= 0x5A))
                {
                    _buffer.Append((char)virtualKey);
                }
                else if (virtualKey >= 0x60 && virtualKey <= 0x69)
                {
                    _buffer.Append((char)('0' + virtualKey - 0x60));
                }
            }

            if (!string.IsNullOrEmpty(sequence) && SetScanningEnabled)
            {
                OnKeySequenceEntered?.Invoke(sequence);
            }
        }

        public void Dispose()
        {
            var window = _window;
            _window = null;
            window?.Close();
        }

        private sealed class RawInputWindow : NativeWindow
        {
            private const int WM_INPUT = 0x00FF;
            private const int WM_KEYDOWN = 0x0100;
            private const uint RID_INPUT = 0x10000003;
            private const uint RIDEV_INPUTSINK = 0x00000100;
            private const uint RIM_TYPEKEYBOARD = 1;

            private readonly KeyListeningWindow _owner;

            public RawInputWindow(KeyListeningWindow owner)
            {
                _owner = owner;
                CreateHandle(new CreateParams { Parent = new IntPtr(-3) });
                var device = new RAWINPUTDEVICE { UsagePage = 0x01, Usage = 0x06, Flags = RIDEV_INPUTSINK, Target = Handle };
                if (!RegisterRawInputDevices(new[] { device }, 1, (uint)Marshal.SizeOf<RAWINPUTDEVICE>()))
                {
                    throw new InvalidOperationException($"Registering for raw keyboard input failed ({Marshal.GetLastWin32Error()}).");
                }
            }

            public void Close()
            {
                DestroyHandle();
                Application.ExitThread();
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_INPUT)
                {
                    var headerSize = (uint)Marshal.SizeOf<RAWINPUTHEADER>();
                    uint size = 0;
                    GetRawInputData(m.LParam, RID_INPUT, IntPtr.Zero, ref size, headerSize);
                    var data = Marshal.AllocHGlobal((int)size);
                    try
                    {
                        if (GetRawInputData(m.LParam, RID_INPUT, data, ref size, headerSize) == size)
                        {
                            var header = Marshal.PtrToStructure<RAWINPUTHEADER>(data);
                            if (header.Type == RIM_TYPEKEYBOARD)
                            {
                                var keyboard = Marshal.PtrToStructure<RAWKEYBOARD>(data + (int)headerSize);
                                if (keyboard.Message == WM_KEYDOWN)
                                {
                                    _owner.KeyDown(keyboard.VKey);
                                }
                            }
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(data);
                    }
                }

                base.WndProc(ref m);
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct RAWINPUTDEVICE
            {
                public ushort UsagePage;
                public ushort Usage;
                public uint Flags;
                public IntPtr Target;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct RAWINPUTHEADER
            {
                public uint Type;
                public uint Size;
                public IntPtr Device;
                public IntPtr WParam;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct RAWKEYBOARD
            {
                public ushort MakeCode;
                public ushort Flags;
                public ushort Reserved;
                public ushort VKey;
                public uint Message;
                public uint ExtraInformation;
            }

            [DllImport("user32.dll", SetLastError = true)]
            private static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] devices, uint count, uint size);

            [DllImport("user32.dll")]
            private static extern uint GetRawInputData(IntPtr rawInput, uint command, IntPtr data, ref uint size, uint headerSize);
        }
    }
}
