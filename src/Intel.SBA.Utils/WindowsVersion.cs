using System;
using Microsoft.Win32;

namespace Intel.SBA.Utils
{
    /// <summary>A Windows release; the number is the release's (8 stands for 8 and 8.1).</summary>
    public enum Version
    {
        Unknown = 0,
        WindowsXp = 5,
        WindowsVista = 6,
        Windows7 = 7,
        Windows8 = 8,
        Windows10 = 10
    }

    public static class WindowsVersion
    {
        /// <summary>
        /// The Windows release, as the registry of Windows names it (CurrentMajorVersionNumber from
        /// Windows 10 on, CurrentVersion before), since the process may be told an older one; Unknown
        /// when Windows names none.
        /// </summary>
        public static Version Version
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    System.Version version;
                    object major = key == null ? null : key.GetValue("CurrentMajorVersionNumber");
                    if (major is int)
                    {
                        version = new System.Version((int)major, 0);
                    }
                    else if (key == null || !System.Version.TryParse(key.GetValue("CurrentVersion") as string, out version))
                    {
                        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                        {
                            return Version.Unknown;
                        }
                        version = Environment.OSVersion.Version;
                    }
                    if (version.Major >= 10) return Version.Windows10;
                    if (version.Major == 6) return version.Minor >= 2 ? Version.Windows8 : Version.WindowsVista + version.Minor;
                    return (Version)version.Major;
                }
            }
        }
    }
}
