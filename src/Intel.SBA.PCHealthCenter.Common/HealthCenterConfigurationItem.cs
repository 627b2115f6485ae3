using System;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common;

namespace Intel.SBA.PCHealthCenter.Common
{
    /// <summary>A task of the PC Health Center: what it runs and how often it is recommended.</summary>
    public class HealthCenterConfigurationItem
    {
        public HealthCenterConfigurationItem()
        {
        }

        public HealthCenterConfigurationItem(HealthCenterConfigurationItem item)
        {
            Name = item.Name;
            Guid = item.Guid;
            RecommendedRunInterval = item.RecommendedRunInterval;
            TaskType = item.TaskType;
            Status = item.Status;
            ExecutionCommandPath = item.ExecutionCommandPath;
            ExecutionCommandArguments = item.ExecutionCommandArguments;
            Help = item.Help;
            IsResellerTask = item.IsResellerTask;
            FileCertInfoObject = item.FileCertInfoObject;
        }

        public string Name { get; set; }
        public Guid Guid { get; set; }
        public TaskFrequency RecommendedRunInterval { get; set; }
        public TaskType TaskType { get; set; }
        public TaskStatus Status { get; set; }
        public string ExecutionCommandPath { get; set; }
        public string ExecutionCommandArguments { get; set; }
        public string Help { get; set; }

        /// <summary>Added by a reseller (not by the OEM).</summary>
        public bool IsResellerTask { get; set; }

        /// <summary>The signature of ExecutionCommandPath when the task was added.</summary>
        public FileCertInfo FileCertInfoObject { get; set; }
    }
}
