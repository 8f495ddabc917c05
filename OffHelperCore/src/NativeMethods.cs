using System;
using System.Runtime.InteropServices;

namespace Off_Helper_Core
{
    public static class NativeMethods
    {
        public enum RestartOptions
        {
            LogOff = 0,
            ShutDown = 1,
            Reboot = 2,
            LockWorkstation = 9,
            Suspend,
            Hibernate
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LUID
        {
            public UInt32 LowPart;
            public Int32 HighPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LUID_AND_ATTRIBUTES
        {
            public LUID pLuid;
            public Int32 Attributes;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TOKEN_PRIVILEGES
        {
            public Int32 PrivilegeCount;
            public LUID_AND_ATTRIBUTES Privileges;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern Boolean ExitWindowsEx(UInt32 flags, UInt32 reason);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern Boolean LockWorkStation();

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern Int32 OpenProcessToken(IntPtr processHandle, Int32 desiredAccess, ref IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern Int32 LookupPrivilegeValue(String systemName, String name, ref LUID luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern Boolean AdjustTokenPrivileges(IntPtr tokenHandle, Boolean disableAllPrivileges,
            ref TOKEN_PRIVILEGES newState, Int32 bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("powrprof.dll", SetLastError = true)]
        public static extern Boolean SetSuspendState(Boolean hibernate, Boolean forceCritical, Boolean disableWakeEvent);
    }
}
