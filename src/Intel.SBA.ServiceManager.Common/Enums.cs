using System;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>Why an access check failed.</summary>
    public enum AccessViolationCause
    {
        None,
        ServiceConfigured,
        Password,
        Admin
    }

    /// <summary>The page of the UI that an alert leads to (the event log entry's category).</summary>
    public enum AlertDestination : short
    {
        Settings = 1
    }

    public enum LoggingLevel
    {
        Verbose,
        SupportInfo
    }

    /// <summary>What the check of a settings profile found (bits).</summary>
    [Flags]
    public enum ExpImpProfileStatus
    {
        None = 0,
        DataNotRelevant = 1,
        DataNotIdentical = 2,
        SignatureVerifiedSuccessfully = 4,
        IsTruseted = 8,
        Version = 16
    }
}
