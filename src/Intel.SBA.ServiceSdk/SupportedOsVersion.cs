namespace Intel.SBA.ServiceSdk
{
    /// <summary>The operating systems that parts of the service need.</summary>
    public class SupportedOsVersion
    {
        /// <summary>A Windows release, numbered as <see cref="Intel.SBA.Utils.Version"/>.</summary>
        public enum OSVer
        {
            RealOS_8 = 8
        }
    }
}
