/*
 * Sets the Windows sparse attribute on an open file through DeviceIoControl.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Google.Draroro.Utils.SystemNative;
using Microsoft.Win32.SafeHandles;

namespace Google.AndroidSparse
{
    public static class WindowsSparse
    {
        private const int FSCTL_SET_SPARSE = 0x000900C4;

        ///<summary>Marks a file as a sparse file (can have holes).</summary>
        public static void MarkAsSparseFile(SafeFileHandle fileHandle)
        {
            var bytesReturned = 0;
            var nullOverlapped = new NativeOverlapped();
            // The control code needs no input or output buffer, so both pointers are zero with
            // length 0.
            if (!Kernel32NativeMethods.Instance.DeviceIoControl(fileHandle, FSCTL_SET_SPARSE, IntPtr.Zero,
                0, IntPtr.Zero, 0, ref bytesReturned, ref nullOverlapped))
            {
                // The parameterless constructor takes its error code from the last Win32 error.
                throw new Win32Exception();
            }
        }
    }
}
