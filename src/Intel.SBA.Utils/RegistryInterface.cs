using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Intel.SBA.Utils
{
    /// <summary>
    /// Access to the product's registry keys.
    /// </summary>
    public static class RegistryInterface
    {
        public const string HLocalMachinePrefix = "HKEY_LOCAL_MACHINE";

        /// <summary>
        /// Reads <paramref name="valueName"/> (null: the key's default value) of
        /// <paramref name="keyPath"/> under <paramref name="hive"/>. With <paramref name="compare"/>
        /// the result tells whether the data equals <paramref name="value"/>; otherwise
        /// <paramref name="value"/> receives the data and the result tells whether it was found.
        /// </summary>
        public static bool QueryInstallKey(RegistryKey hive, string valueName, bool compare, string keyPath, ref string value)
        {
            using (RegistryKey key = hive.OpenSubKey(keyPath))
            {
                object data = key == null ? null : key.GetValue(valueName);
                if (data == null)
                {
                    return false;
                }
                if (compare)
                {
                    return data.ToString() == value;
                }
                value = data.ToString();
                return true;
            }
        }

        /// <summary>The product's key under HKEY_LOCAL_MACHINE\Software.</summary>
        public static string SbaKeyPath
        {
            get { return @"Software\Intel\" + LocalizedMessages.GetUnlocalizedMessage(MessagesId.IntelSba); }
        }

        /// <summary>The product's entry in Programs and Features.</summary>
        private static string UninstallKeyPath
        {
            get { return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + LocalizedMessages.GetUnlocalizedMessage(MessagesId.IntelSba); }
        }

        /// <summary>The product's key, writable; null when the product is not installed.</summary>
        public static RegistryKey SbaRegistryKeyForWrite
        {
            get { return Registry.LocalMachine.OpenSubKey(SbaKeyPath, true); }
        }

        /// <summary>The product's key, read-only; null when the product is not installed.</summary>
        public static RegistryKey SbaRegistryKey
        {
            get { return Registry.LocalMachine.OpenSubKey(SbaKeyPath); }
        }

        /// <summary>
        /// Sets a value of the product's Programs and Features entry, in the 64-bit and the 32-bit
        /// registry wherever the entry exists.
        /// </summary>
        public static void ChangeUninstallRegistry(string name, string value)
        {
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (RegistryKey hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey key = hive.OpenSubKey(UninstallKeyPath, true))
                {
                    if (key != null)
                    {
                        key.SetValue(name, value);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a .reg file that sets <paramref name="values"/> (lines "name"="data") in the
        /// product's Programs and Features entry of the 64-bit or the 32-bit registry.
        /// </summary>
        public static void CreateRegFile(List<string> values, string path, bool is64)
        {
            var text = new StringBuilder();
            text.AppendLine("Windows Registry Editor Version 5.00");
            text.AppendLine();
            text.AppendLine("[" + HLocalMachinePrefix + "\\" + (is64 ? UninstallKeyPath : UninstallKeyPath.Replace(@"Software\", @"Software\Wow6432Node\")) + "]");
            foreach (string value in values)
            {
                text.AppendLine(value);
            }
            File.WriteAllText(path, text.ToString(), Encoding.Unicode);
        }
    }
}
