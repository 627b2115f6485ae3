using System;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>The operation needs a configured service.</summary>
    [Serializable]
    public class ServiceNotConfiguredException : InvalidOperationException
    {
    }

    /// <summary>The service has not finished starting.</summary>
    [Serializable]
    public class ServiceNotReadyException : InvalidOperationException
    {
    }

    /// <summary>A firmware operation failed with the given status.</summary>
    [Serializable]
    public class FwException : Exception
    {
        public FwException(uint status)
            : base("Firmware operation failed with status " + status)
        {
        }
    }

    /// <summary>The firmware's provisioning mode does not allow the operation.</summary>
    [Serializable]
    public class ProvisioningModeException : InvalidOperationException
    {
        public ProvisioningModeException(MessagesId message)
            : base(LocalizedMessages.GetMessage(message))
        {
        }
    }
}
