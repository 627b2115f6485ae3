namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// Severity of a message and of an application's state. They keep the values of the
    /// ISV SDK's MessageSeverityLevel, so the two convert by number.
    /// </summary>
    public enum SeverityLevel
    {
        Happy,
        Information,
        Success,
        Error,
        Critical,
        Ignore
    }
}
