/*
 * Reads and writes the standby timeout of the active Windows power scheme through powrprof.dll.
 * Each call first fetches the active scheme's GUID. It then reads or writes the single setting
 * named by the sleep subgroup and standby timeout GUIDs, separately for AC and DC power. Writing
 * ends by activating the scheme again, and every native result goes through Check, which throws on
 * a nonzero code.
 */
using System;
using System.Runtime.InteropServices;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>The sleep timeouts of a power scheme, in seconds (0: never).</summary>
    public class PowerSchemeSettings
    {
        /// <summary>
        /// Applies while the computer runs on mains power.
        /// </summary>
        public uint SleepAfterOnAC { get; set; }

        /// <summary>
        /// Applies while the computer runs on battery.
        /// </summary>
        public uint SleepAfterOnDC { get; set; }
    }

    /// <summary>Reads and sets the sleep timeout of the active power scheme.</summary>
    public static class WindowsPowerManagement
    {
        /// <summary>
        /// These fields are static but not readonly because the native calls take them by ref.
        /// </summary>
        private static Guid _sleepSubgroup = new Guid("238C9FA8-0AAD-41ED-83F4-97BE242C8F20");
        private static Guid _standbyTimeout = new Guid("29F6C1DB-86DA-48C5-9FDB-F2B67B1F44DA");

        public static PowerSchemeSettings GetCurrentPowerSchemeSetting()
        {
            Guid scheme = ActiveScheme();
            uint ac, dc;
            // Both values are read from the same scheme, with IntPtr.Zero as the root key.
            Check(NativeMethods.PowerReadACValueIndex(IntPtr.Zero, ref scheme, ref _sleepSubgroup, ref _standbyTimeout, out ac));
            Check(NativeMethods.PowerReadDCValueIndex(IntPtr.Zero, ref scheme, ref _sleepSubgroup, ref _standbyTimeout, out dc));
            return new PowerSchemeSettings { SleepAfterOnAC = ac, SleepAfterOnDC = dc };
        }

        /// <summary>Sets the sleep timeout on AC and DC; gives the settings it replaced.</summary>
        public static PowerSchemeSettings SetSleepAfter(ulong seconds)
        {
            // The current values are read before writing, and the returned object can be passed
            // back to SetPowerSchemeSettings to restore them.
            PowerSchemeSettings previous = GetCurrentPowerSchemeSetting();
            // The same narrowed value goes to AC and DC; for example, 600 sets ten minutes on
            // each.
            SetPowerSchemeSettings(new PowerSchemeSettings { SleepAfterOnAC = (uint)seconds, SleepAfterOnDC = (uint)seconds });
            return previous;
        }

        public static void SetPowerSchemeSettings(PowerSchemeSettings settings)
        {
            Guid scheme = ActiveScheme();
            Check(NativeMethods.PowerWriteACValueIndex(IntPtr.Zero, ref scheme, ref _sleepSubgroup, ref _standbyTimeout, settings.SleepAfterOnAC));
            Check(NativeMethods.PowerWriteDCValueIndex(IntPtr.Zero, ref scheme, ref _sleepSubgroup, ref _standbyTimeout, settings.SleepAfterOnDC));
            // Activating the same scheme again applies the values just written; without it they
            // would be stored but not in effect.
            Check(NativeMethods.PowerSetActiveScheme(IntPtr.Zero, ref scheme));
        }

        private static Guid ActiveScheme()
        {
            IntPtr schemePointer;
            // On success the function returns a pointer to a GUID that it allocated and the caller
            // must free.
            Check(NativeMethods.PowerGetActiveScheme(IntPtr.Zero, out schemePointer));
            try
            {
                // Guid is a struct, so this copies the 16 bytes into a managed value before the
                // buffer is freed.
                return (Guid)Marshal.PtrToStructure(schemePointer, typeof(Guid));
            }
            finally
            {
                // The buffer is freed whether or not the copy succeeds.
                Marshal.FreeHGlobal(schemePointer);
            }
        }

        /// <summary>
        /// Every powrprof call returns a Win32 error code, with 0 meaning success; for example, 5
        /// becomes an access-denied Win32Exception.
        /// </summary>
        private static void Check(uint error)
        {
            if (error != 0)
            {
                throw new System.ComponentModel.Win32Exception((int)error);
            }
        }

        /// <summary>
        /// The GUIDs are passed by ref and error codes come back as uint, which Check interprets.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("powrprof.dll")]
            internal static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

            [DllImport("powrprof.dll")]
            internal static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, ref Guid schemeGuid);

            [DllImport("powrprof.dll")]
            internal static extern uint PowerReadACValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupGuid, ref Guid settingGuid, out uint value);

            [DllImport("powrprof.dll")]
            internal static extern uint PowerReadDCValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupGuid, ref Guid settingGuid, out uint value);

            [DllImport("powrprof.dll")]
            internal static extern uint PowerWriteACValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupGuid, ref Guid settingGuid, uint value);

            [DllImport("powrprof.dll")]
            internal static extern uint PowerWriteDCValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupGuid, ref Guid settingGuid, uint value);
        }
    }
}
