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
    }
}
