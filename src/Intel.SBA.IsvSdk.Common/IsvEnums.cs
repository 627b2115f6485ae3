namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Severity of an ISV message or application state; the numbers are part of the wire format.
    /// </summary>
    public enum MessageSeverityLevel
    {
        Happy,
        Information,
        Success,
        Error,
        Critical,
        Ignore
    }

    /// <summary>
    /// Kind of the program that a software-monitor entry runs.
    /// </summary>
    public enum ExcecutableType
    {
        Exe,
        Msi
    }

    /// <summary>
    /// How often a health-center task runs.
    /// </summary>
    public enum IsvTaskFrequency
    {
        Daily,
        Weekly
    }
}
