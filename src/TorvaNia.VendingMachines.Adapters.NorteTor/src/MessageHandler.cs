using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    internal class CopyDataEventArgs : EventArgs
    {
        public CopyDataEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; }
    }

    /// <summary>
    /// Receives the reader texts ask_guard sends as WM_COPYDATA to a hidden message window. On
    /// Unix there are no window messages, so Start does nothing there.
    /// </summary>
    internal class MessageHandler : NativeWindow
    {
        public const string WindowName = "NorteTorAdapter";
        private const int WM_COPYDATA = 0x004A;

        public event EventHandler<CopyDataEventArgs> MessageReceived;

        /// <summary>
        /// Creates the window and runs its message loop on the calling thread.
        /// </summary>
        public void Start()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return;

            CreateHandle(new CreateParams { Caption = WindowName });
            Application.Run();
        }

        public static bool IsMessageForProcessing(string data) => !string.IsNullOrWhiteSpace(data);

        /// <summary>
        /// Reader texts (scanner, card reader) are scanned text.
        /// </summary>
        public static EventType GetReaderEvent(CopyDataEventArgs e) => EventType.ScannedTextData;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                var copyData = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                var data = Marshal.PtrToStringAnsi(copyData.lpData, copyData.cbData)?.TrimEnd('\0');
                MessageReceived?.Invoke(this, new CopyDataEventArgs(data));
                m.Result = (IntPtr)1;
                return;
            }

            base.WndProc(ref m);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
    }
}
