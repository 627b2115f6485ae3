/*
 * Contract for reading the detected platform and asking which features it has.
 */
namespace Intel.SBA.Common
{
    public interface IPlatformFeatureManager
    {
        bool HasFeature(PlatformFeature feature);
        Platform MyPlatform { get; }
    }
}
