/*
 * Tells whether the calling user is an administrator, asking WindowsUtils again on each read.
 */
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>Facts about the calling process.</summary>
    public static class ProcessUtils
    {
        public static bool IsUserAdmin
        {
            get { return WindowsUtils.IsUserAdmin(); }
        }
    }
}
