/*
 * Exposes kernel32's DeviceIoControl as an instance method on a shared Instance object, which
 * forwards to the static P/Invoke declaration.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Google.Draroro.Utils.SystemNative
{
    ///<summary>Calls into Windows' kernel32.</summary>
    public class Kernel32NativeMethods
    {
        public static readonly Kernel32NativeMethods Instance = new Kernel32NativeMethods();

        /// <summary>
        /// Passes every argument through unchanged; lpBytesReturned and lpOverlapped go by
        /// reference so the native call can write back into the caller's variables.
        /// </summary>
        public bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, IntPtr lpInBuffer,
            uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, ref int lpBytesReturned,
            ref NativeOverlapped lpOverlapped)
        {
            return NativeDeviceIoControl(hDevice, dwIoControlCode, lpInBuffer, nInBufferSize, lpOutBuffer,
                nOutBufferSize, ref lpBytesReturned, ref lpOverlapped);
        }

        /// <summary>
        /// SetLastError = true keeps the Win32 error code so it can be read with
        /// Marshal.GetLastWin32Error after a false return.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "DeviceIoControl", SetLastError = true)]
        private static extern bool NativeDeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode,
            IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize,
            ref int lpBytesReturned, ref NativeOverlapped lpOverlapped);
    }
}
