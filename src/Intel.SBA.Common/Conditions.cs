/*
 * Static checks on a fixed validity window and on registry values. IsExpired compares the current
 * time with two constant date strings, IsPreProduction is constant, and FindServiceRegistry tests
 * whether a registry value equals an expected string, logging any exception and answering false.
 */
using System;
using System.IO;
using Intel.SBA.Utils;
using Intel.SBA.Common;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Intel.SBA.Common
{
    public class Conditions
    {
        private const String StartDateStr = "6 September 2012";
        private const String ExpireDateStr = null;

        public static bool IsExpired()
        {
            bool result = false;
            DateTime startDate, expireDate;

            // DateTime.TryParse returns false for a null string, so while ExpireDateStr is null
            // this branch is skipped and IsExpired returns false.
            if ((DateTime.TryParse(StartDateStr, out startDate)) &&
                (DateTime.TryParse(ExpireDateStr, out expireDate)))
            {
                // Expired means outside the window: on or before the start date, or on or after
                // the expiry date.
                result = (DateTime.Now <= startDate) || (DateTime.Now >= expireDate);
            }

            return result;
        }
        public static bool IsPreProduction
        {
            get
            {
                return false;
            }
        }


        public static bool FindServiceRegistry(string registryKey, string registryValue)
        {
            try
            {
                // Return if the parameters are empty (null or empty)
                if (string.IsNullOrEmpty(registryKey) || string.IsNullOrEmpty(registryValue))
                {
                    return false;
                }

                // If the provided key does not start with HKLM, check in HKLM and then HKCU
                // else check in the registryKey location
                if (!registryKey.StartsWith(RegistryInterface.HLocalMachinePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    // CurrentUser is queried only when the LocalMachine lookup answers false.
                    return (RegistryInterface.QueryInstallKey(Registry.LocalMachine, null, true, registryKey, ref registryValue)
                            || RegistryInterface.QueryInstallKey(Registry.CurrentUser, null, true, registryKey, ref registryValue));
                }
                else
                {
                    // Splits the path at its last separator: for a path ending in
                    // \Software\App\Version, the value name is Version and the key is everything
                    // before it.
                    string name = Path.GetFileName(registryKey);
                    string keyLocation = Path.GetDirectoryName(registryKey);
                    // GetValue yields the empty-string default when the value is absent and null
                    // when the key is absent; a non-string value makes the cast throw, which the
                    // catch turns into false.
                    var value = (string)Registry.GetValue(keyLocation, name, string.Empty);

                    // Return if we found the value in the registry
                    return (value == registryValue);
                }
            }
            catch (Exception ex)
            {
                SbaLogger.Instance.Error("failed to search in the registry");
                SbaLogger.Instance.Error(ex);
                return false;
            }
        }
    }
}
