/*
 * Reads a cabinet embedded in an installer's resources without running the installer: the file is
 * mapped as data, the resource is found by type and id, copied into managed memory, and written to
 * setup.cab in a fresh temporary folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Intel.SBA.Utils
{
    /// <summary>Unpacks the customization cabinet that an installer carries as a resource.</summary>
    public static class PackageUnpacker
    {
        /// <summary>The RT_RCDATA resource id under which the cabinet is embedded.</summary>
        private const int CabResourceId = 1200;
        /// <summary>
        /// The RT_RCDATA type, passed as an integer in place of a name string.
        /// </summary>
        private const int RtRcData = 10;
        /// <summary>
        /// LOAD_LIBRARY_AS_DATAFILE: the image is mapped only to read resources, and none of its
        /// code runs.
        /// </summary>
        private const uint LoadLibraryAsDatafile = 0x2;

        /// <summary>
        /// Writes the installer's embedded cabinet as setup.cab into a new temporary folder and
        /// returns the folder; "" when the file holds no cabinet.
        /// </summary>
        public static string ExtractCabFromExe(string exePath)
        {
            // Zero when the file is missing or not a loadable image.
            IntPtr module = LoadLibraryEx(exePath, IntPtr.Zero, LoadLibraryAsDatafile);
            if (module == IntPtr.Zero)
            {
                return string.Empty;
            }
            try
            {
                IntPtr resource = FindResource(module, (IntPtr)CabResourceId, (IntPtr)RtRcData);
                if (resource == IntPtr.Zero)
                {
                    return string.Empty;
                }
                // The locked pointer addresses memory inside the mapped module, valid only until
                // FreeLibrary, so the bytes are copied out before the finally block.
                uint size = SizeofResource(module, resource);
                IntPtr data = LockResource(LoadResource(module, resource));
                var bytes = new byte[size];
                Marshal.Copy(data, bytes, 0, bytes.Length);
                // A new GUID-named folder per call keeps repeated extractions apart; nothing here
                // deletes it afterwards.
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, "setup.cab"), bytes);
                return folder;
            }
            finally
            {
                // Releases the mapping on every path, including the return when no cabinet
                // resource exists.
                FreeLibrary(module);
            }
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr file, uint flags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr FindResource(IntPtr module, IntPtr name, IntPtr type);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadResource(IntPtr module, IntPtr resource);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LockResource(IntPtr data);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint SizeofResource(IntPtr module, IntPtr resource);
    }
}
