/* Stand-in for Windows' kernel32, for running Google.AndroidSparse on Linux, which has no kernel32.
 * Only DeviceIoControl, and of it only FSCTL_SET_SPARSE: every Linux file can already hold holes, so
 * marking one sparse succeeds when the handle (on .NET for Linux, the file descriptor) is an open file.
 * Any other control code, or a bad handle, fails with errno set, which .NET reports as the last error. */
#include <errno.h>
#include <stdint.h>
#include <sys/stat.h>

#define FSCTL_SET_SPARSE 0x000900C4u

int DeviceIoControl(intptr_t hDevice, uint32_t dwIoControlCode, void *lpInBuffer, uint32_t nInBufferSize,
                    void *lpOutBuffer, uint32_t nOutBufferSize, int32_t *lpBytesReturned, void *lpOverlapped)
{
    struct stat st;
    if (dwIoControlCode != FSCTL_SET_SPARSE)
    {
        errno = EINVAL;
        return 0;
    }
    if (hDevice < 0 || hDevice > INT32_MAX || fstat((int)hDevice, &st) != 0)
    {
        errno = EBADF;
        return 0;
    }
    if (!S_ISREG(st.st_mode))
    {
        errno = ENOTSUP;
        return 0;
    }
    if (lpBytesReturned)
    {
        *lpBytesReturned = 0;
    }
    return 1;
}
