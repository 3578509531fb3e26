using System;
using System.Runtime.InteropServices;

namespace Eldatix.CD.Win32
{
    /// <summary>
    /// PROPVARIANT holding a string (VT_LPWSTR). Dispose frees the string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public sealed class PropVariant : IDisposable
    {
        private ushort _valueType;
        private ushort _reserved1;
        private ushort _reserved2;
        private ushort _reserved3;
        private IntPtr _pointer;
        private IntPtr _pointer2;

        public PropVariant(string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));

            _valueType = (ushort)VarEnum.VT_LPWSTR;
            _pointer = Marshal.StringToCoTaskMemUni(value);
        }

        ~PropVariant()
        {
            Clear();
        }

        public void Dispose()
        {
            Clear();
            GC.SuppressFinalize(this);
        }

        private void Clear()
        {
            if (_valueType == (ushort)VarEnum.VT_LPWSTR && _pointer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_pointer);
            }
            _valueType = (ushort)VarEnum.VT_EMPTY;
            _pointer = IntPtr.Zero;
        }
    }
}
