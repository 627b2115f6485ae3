/*
 * Features the manager records as present or absent on the platform.
 */
namespace Intel.SBA.Common
{
    public enum PlatformFeature
    {
        Undefined,
        ConnectedStandby,
        LmsService,
        SbtFw,
        PowerPackagePerformance
    }
}
