using System;
using System.Collections.Generic;
using Intel.SBA.Common.Configuration;

namespace Intel.SBA.PCHealthCenter.Common
{
    /// <summary>The order of the health center tasks and which are recommended (HealthCenterDataOrder.xml).</summary>
    public class HealthCenterOrderAndDefaultData : XmlFile<HealthCenterOrderAndDefaultData>
    {
        public HealthCenterOrderAndDefaultData()
        {
            TaskPrioritiesAndIsRecommended = new List<HealthCenterTaskPriorityAndIsRecommended>();
        }

        protected override string DefaultFileName
        {
            get { return HealthCenterUiData.FilePrefix + "Order.xml"; }
        }

        public List<HealthCenterTaskPriorityAndIsRecommended> TaskPrioritiesAndIsRecommended { get; set; }
    }

    /// <summary>The place of one task (1 = first) and whether it is recommended.</summary>
    public class HealthCenterTaskPriorityAndIsRecommended
    {
        public Guid TaskGuid { get; set; }
        public int Priority { get; set; }
        public bool IsRecommended { get; set; }
    }
}
