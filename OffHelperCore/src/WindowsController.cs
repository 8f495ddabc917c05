using System;
using System.Diagnostics;
using System.Security.Principal;
using Hobbyist_Core;

namespace Off_Helper_Core
{
    public class WindowsController
    {
        public static void ExitWindows(NativeMethods.RestartOptions how, Boolean force)
        {
            LogHelper.LogMessage("ExitWindows");
            switch (how)
            {
                case NativeMethods.RestartOptions.Hibernate:
                    SuspendSystem(true, force);
                    break;
                case NativeMethods.RestartOptions.Suspend:
                    SuspendSystem(false, force);
                    break;
                default:
                    ExitWindows((uint)how, force);
                    break;
            }
        }

        protected static void ExitWindows(uint how, Boolean force)
        {
            EnableToken("SeShutdownPrivilege");
            LogHelper.LogMessage("Token enabled");
            if (how == (uint) NativeMethods.RestartOptions.LockWorkstation)
            {
                NativeMethods.LockWorkStation();
                return;
            }
            if (force)
            {
                how = how | 4; // EWX_FORCE
            }

            if (!NativeMethods.ExitWindowsEx(how,
                                          0))            // reserved; must be zero
            {
                throw new PrivilegeException("");
            }
        }

        protected static void EnableToken(String privilege)
        {
            //OpenProcessToken
            //AdjustTokenPrivileges

            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return; // pointless
            }
            IntPtr tokenHandle = IntPtr.Zero;
            NativeMethods.LUID privilegeLuid = new NativeMethods.LUID();

            // Open process token
            Int32 result = NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle,
                40, ref tokenHandle); // TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY
            if (result == 0)
            {
                LogHelper.LogMessage("OpenProcessToken failed");
                return;
            }

            // Get privilege uid
            if (NativeMethods.LookupPrivilegeValue("", privilege, ref privilegeLuid) == 0)
            {
                LogHelper.LogMessage("LookupPrivilegeValue failed");
                return;
            }
            // Set privilege control data
            NativeMethods.TOKEN_PRIVILEGES tkp = new NativeMethods.TOKEN_PRIVILEGES();
            tkp.PrivilegeCount = 1;
            tkp.Privileges.Attributes = 2; // SE_PRIVILEGE_ENABLED
            tkp.Privileges.pLuid = privilegeLuid;
            
            // Apply privilege
            Boolean bEnabled = NativeMethods.AdjustTokenPrivileges(tokenHandle,
                false,
                ref tkp,
                0,
                IntPtr.Zero,
                IntPtr.Zero);
            
            if (bEnabled)
            {
                LogHelper.LogMessage("Adjusted privileges");
            }
            else
            {
                LogHelper.LogMessage("AdjustTokenPrivileges failed");
            }
        }

        protected static void SuspendSystem(Boolean hibernate, Boolean force)
        {
            NativeMethods.SetSuspendState(hibernate, force, false);
        }
    }

    [Serializable]
    public class PrivilegeException : Exception
    {
        public PrivilegeException() : base() {}
        public PrivilegeException(String message) : base(message) {}
    }
}
