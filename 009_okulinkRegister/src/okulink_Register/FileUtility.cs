/*
 * Exposes the kernel32 MoveFileEx call for moving, renaming or replacing files, with its options
 * as a bit-combinable enum. SetLastError lets callers read Marshal.GetLastWin32Error when the call
 * returns false.
 */
using System;
using System.Runtime.InteropServices;

namespace okulink_Register
{
    public class FileUtility
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool MoveFileEx(
            string fromFileName,
            string toFileName,
            MoveFileFlags flags);

        [Flags]
        public enum MoveFileFlags
        {
            MOVEFILE_REPLACE_EXISTING = 0x00000001,
            MOVEFILE_COPY_ALLOWED     = 0x00000002,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004,
            MOVEFILE_WRITE_THROUGH = 0x00000008,
            MOVEFILE_CREATE_HARDLINK = 0x00000010,
            MOVEFILE_FAIL_IF_NOT_TRACKABLE = 0x00000020
        }
    }
}
