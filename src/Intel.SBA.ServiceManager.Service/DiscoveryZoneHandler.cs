/*
 * Detects whether a particular app package folder exists in a user profile, and sets up or removes
 * the registry entries that let the SBA service work with it. The detection check goes from the
 * logged-on user's name to that account's SID via WMI, then to the matching Win32_UserProfile
 * path, and falls back to scanning every profile when no SID is found.
 * PrepareSbaToWorkWithDiscoveryZone writes the HKLM detection keys and the HKCR URL protocol
 * handler. RemoveDZHandlers deletes them. ProtocolHandlerRegistered lets both register and remove
 * skip work that is already done.
 */
using Intel.SBA.Utils;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using Intel.SBA.ServiceSdk;
using Intel.SBA.Common.Configuration;

namespace Intel.SBA.ServiceManager.Service
{
    public class DiscoveryZoneHandler
    {
        /// <summary>
        /// URL scheme name, used both as the HKCR key name and in the key's display value.
        /// </summary>
        internal static string IntelSbaProtocolName = "intelsba";
        /// <summary>
        /// Path relative to a profile root; it is joined with each profile's LocalPath, so a match
        /// means the folder exists under that user's profile.
        /// </summary>
        private const string DiscoveryZoneLocation = @"AppData\Local\Packages\Intel.ExperienceCenter_6bnhxwy1xhb3j";
        /// <summary>
        /// The path carries its own double quotes, so the spaces in it survive when it is put into
        /// the shell command line.
        /// </summary>
        internal const string IntelSbaExePath = @"""C:\Program Files\Intel\Intel(R) Small Business Advantage\UI\IntelSmallBusinessAdvantage.exe""";
        internal static bool IsDiscoveryZoneInstalled
        {
            get
            {
                try
                {
                    // An empty SID covers three cases: no interactive user, no account match, or a
                    // WMI failure.
                    var userSid = GetCurrentLoggedOnUserSid();
                    if(userSid == string.Empty)
                    {
                        SbaLogger.Instance.Verbose("checking if discovery zone is installed on any of the user");
                        return IsDiscoveryZoneInstalledOnAnyUser();
                    }
                    return CheckIfDZisInstalled(userSid);
                }
                catch(Exception e)
                {
                    // Any failure, including WMI errors, makes the property report false rather
                    // than throw.
                    SbaLogger.Instance.Error(e, "Failed to check if discovery zone is installed");
                }
                return false;
            }
        }

        private static bool CheckIfDZisInstalled(string userSid)
        {
            var query = new SelectQuery("Win32_UserProfile");
            var searcher = new ManagementObjectSearcher(query);
            var collection = searcher.Get();
            foreach (var o in collection)
            {
                var currUserSid = (string)o["SID"];
                
                // The comparison ignores case; once the matching profile is found, the loop stops
                // whether or not the folder is present.
                if (currUserSid.Equals(userSid, StringComparison.InvariantCultureIgnoreCase))
                {
                    String dir = (string)o["LocalPath"];
                    dir = dir.ToLower(CultureInfo.InvariantCulture);
                    
                    if (Directory.Exists(Path.Combine(dir, DiscoveryZoneLocation)))
                    {
                        SbaLogger.Instance.Verbose("discovery zone is installed for current user");
                        return true;
                    }
                    break;
                }
            }

            return false;
        }

        private static bool IsDiscoveryZoneInstalledOnAnyUser()
        {
            var query = new SelectQuery("Win32_UserProfile");
            var searcher = new ManagementObjectSearcher(query);
            var collection = searcher.Get();
            foreach (var o in collection)
            {
                // Each profile is checked in its own try, so one profile whose LocalPath is
                // unreadable or null does not end the scan of the others.
                try
                {
                    String dir = (string)o["LocalPath"];
                    dir = dir.ToLower(CultureInfo.InvariantCulture);

                    if (Directory.Exists(Path.Combine(dir, DiscoveryZoneLocation)))
                    {
                        SbaLogger.Instance.Verbose("discovery zone is installed for user " + dir);
                        return true;
                    }
                }
                catch
                {
                    // ignored
                }
            }

            return false;
        }

        private static string GetCurrentLoggedOnUserSid()
        {
            try
            {
                var currentUserName = GetCurrentLoggedInUser();
                ObjectQuery sidquery = new ObjectQuery("SELECT * FROM Win32_UserAccount");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(sidquery);
                ManagementObjectCollection collection = searcher.Get();
                foreach (ManagementObject accObj in collection)
                {
                    var currUser = (string)accObj["Caption"];
                    if (currUser.Equals(currentUserName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return (string)accObj["Sid"] ?? string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Verbose(e);
            }

            return String.Empty;
        }

        private static string GetCurrentLoggedInUser()
        {
            try
            {
                var searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
                var collection = searcher.Get();
                // First() throws on an empty result, and the catch turns that into an empty
                // string; UserName is null when no one is logged on interactively.
                var result = collection.Cast<ManagementBaseObject>().First();
                return (string)result["UserName"] ?? String.Empty;
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Verbose(e);
                return String.Empty;
            }
        }

        private static bool RegisterSBAProtocolHandler()
        {
            RegistryKey key = Registry.ClassesRoot;

            // create the subkeys required for protocol registration
            key = key.CreateSubKey(IntelSbaProtocolName);
            // CreateSubKey opens the key if it already exists, so calling this again overwrites
            // the values rather than failing.
            if (key == null)
                return false;

            // write he required values to the subkeys
            key.SetValue(String.Empty, "URL:intelsba Protocol");
            // An empty "URL Protocol" value is what marks the key as a URL scheme to the Windows
            // shell.
            key.SetValue("URL Protocol", String.Empty);

            RegistryKey protocolKey = key;
            key = key.CreateSubKey("shell\\open\\command");
            // The parent handle is closed once the child key has been created, because key now
            // refers to the child.
            protocolKey.Close();
            if (key == null)
                return false;

            // The shell replaces %1 with the full URL that was invoked, so the executable receives
            // it as its argument.
            key.SetValue(String.Empty, IntelSbaExePath + " \"%1\"");
            key.Close();
            // The scheme key is reopened writable because the earlier handle was closed. If it is
            // missing here, the null dereference is caught by TryRegisterSBAProtocolHandler.
            key = Registry.ClassesRoot.OpenSubKey(IntelSbaProtocolName, true);
            var defaultIcon = key.CreateSubKey("DefaultIcon");
            if(defaultIcon != null)
            {
                defaultIcon.SetValue(String.Empty, IntelSbaExePath);
                defaultIcon.Close();
            }
            key.Close();

            // everything is OK, return true
            return true;
        }

        /// <summary>
        /// Idempotent: returns true at once when the scheme key already exists. Any registry
        /// exception is logged and turns into false.
        /// </summary>
        internal static bool TryRegisterSBAProtocolHandler()
        {
            try
            {
                if (ProtocolHandlerRegistered)
                {
                    return true;
                }

                return RegisterSBAProtocolHandler();
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "failed to register SBA protocol handler");
            }
            return false;
        }

        

        public static void PrepareSbaToWorkWithDiscoveryZone()
        {
            // Does nothing on OS versions earlier than Windows 8 as ranked by the OSVer enum.
            if ((int)WindowsVersion.Version < (int)SupportedOsVersion.OSVer.RealOS_8)
                return;

            if (GlobalApplicationInfo.IsSbaCustomized)
            {

                // A customized installation only has its detection keys removed; the protocol
                // handler is left as it is.
                StopSbaFromWorkingWithDz();
            }
            else
            {
                SetSbaDetectionRegistry();

                if (!TryRegisterSBAProtocolHandler())
                {
                    SbaLogger.Instance.Error("failed to register SBA protocol handler");
                }
            }
        }

        private static void StopSbaFromWorkingWithDz()
        {
            RemoveSbaDetectionRegistryKey();
        }

        private static void RemoveSbaDetectionRegistryKey()
        {
            try
            {
                // The temp key is deleted first, in its own try, so a failure there does not stop
                // the main key from being deleted.
                RemoveSbaTempDetectionRegistryKey();
                // DeleteSubKey throws if the key is absent or has subkeys; that case lands in the
                // catch and is logged as an error.
                Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\Intel\Intel(R) Small Business Advantage\Detect"); 
            }                
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to remove the sba iec detection registry key");              
            }
        }
        private static void RemoveSbaTempDetectionRegistryKey()
        {
            try
            {
                Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\Intel\IEC\Detect\SBA");   
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to remove the sba temp iec detection registry key");
            }
        }        
        private static void SetSbaTempDetectionRegistry()
        {
            try
            {
                // Only the key's existence matters, so the handle is closed straight away without
                // writing any values.
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Intel\IEC\Detect\SBA").Close();

            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to set the sba iec temp detection registry key");
            }
        }
        private static void SetSbaDetectionRegistry()
        {
            try
            {
                SetSbaTempDetectionRegistry();
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Intel\Intel(R) Small Business Advantage\Detect").Close();
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to set the sba iec detection registry key");
            }
        }

        /// <summary>
        /// Each step catches its own exceptions, so a failure to remove the protocol handler does
        /// not stop the detection keys from being removed.
        /// </summary>
        public static void RemoveDZHandlers()
        {
            RemoveProtocolHandler();
            RemoveSbaDetectionRegistryKey();
        }

        private static void RemoveProtocolHandler()
        {
            try
            {
                if (!ProtocolHandlerRegistered)
                    return;

                RegistryKey key = Registry.ClassesRoot;
                key.DeleteSubKeyTree(IntelSbaProtocolName);
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Warning("Failed to unregister the protocol handler");
                SbaLogger.Instance.Warning(e);
            }
        }

        public static bool ProtocolHandlerRegistered
        {
            get
            {
                // Contains uses ordinal, case-sensitive comparison, while registry key names are
                // not case-sensitive. A key spelled in a different case would therefore count as
                // unregistered.
                return Registry.ClassesRoot.GetSubKeyNames().Contains(IntelSbaProtocolName);
            }
        }

        public static bool NoMetro
        {
            get
            {
                try
                {
                    using (RegistryKey key = RegistryInterface.SbaRegistryKeyForWrite)
                    {
                        if (null == key) return false;
                        // A missing value unboxes null and throws, and a non-integer value fails
                        // the cast. Both are caught and give false, so true is returned only when
                        // the value is the integer 1.
                        return ((int) key.GetValue("NoMetro")) == 1;
                    }
                }
                catch (Exception e)
                {
                    SbaLogger.Instance.Error(e);
                }

                return false;
            }
        }
    }
}
