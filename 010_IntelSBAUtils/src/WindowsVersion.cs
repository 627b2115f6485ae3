using System;

namespace Intel.SBA.Utils
{
    public static class WindowsVersion
    {
        /// <summary>The Windows release: 7, 8 (8 and 8.1), 10; earlier ones give 6 or less.</summary>
        public static int Version
        {
            get
            {
                Version version = Environment.OSVersion.Version;
                if (version.Major >= 10) return 10;
                if (version.Major == 6) return version.Minor >= 2 ? 8 : 6 + version.Minor;
                return version.Major;
            }
        }
    }
}
