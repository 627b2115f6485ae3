// Stand-in for System.Runtime.CompilerServices.RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup,
// compiled into 005 only off Windows: Mono 6.8 runs neither delegate of the framework's method.
// PrepareConstrainedRegions does nothing, as on Mono. Same namespace as its callers, so it is found before the framework's class. A plain try/finally.
namespace Intel.SBA.Common.Unsafe
{
    internal static class RuntimeHelpers
    {
        public static void PrepareConstrainedRegions()
        {
        }

        public static void ExecuteCodeWithGuaranteedCleanup(System.Runtime.CompilerServices.RuntimeHelpers.TryCode code,
            System.Runtime.CompilerServices.RuntimeHelpers.CleanupCode backoutCode, object userData)
        {
            bool exceptionThrown = true;
            try
            {
                code(userData);
                exceptionThrown = false;
            }
            finally
            {
                backoutCode(userData, exceptionThrown);
            }
        }
    }
}
