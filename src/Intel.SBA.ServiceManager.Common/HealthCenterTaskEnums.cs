namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>How often a health center task is recommended to run.</summary>
    public enum TaskFrequency
    {
        DailyTask,
        WeeklyTask
    }

    /// <summary>Who provides a health center task.</summary>
    public enum TaskType
    {
        CustomHealthCenterTask
    }

    /// <summary>The state of a health center task on the computer.</summary>
    public enum TaskStatus
    {
        Installed
    }
}
