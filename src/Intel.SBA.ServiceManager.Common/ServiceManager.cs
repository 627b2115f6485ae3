using System;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>The service manager as an application: the id of its own messages.</summary>
    public static class ServiceManager
    {
        public static readonly Guid ApplicationId = new Guid("5A0B0B4E-3C0F-4C8A-9D55-6E2A1F0C7B00");
    }
}
