using System.Collections.Generic;
using Intel.SBA.Common.Contracts;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// A list of application tiles kept in one file (UiApplications….xml): the product's own
    /// (UiApplicationsProduct….xml) or those that an OEM or reseller added.
    /// </summary>
    public class UiApplicationsData : XmlFile<UiApplicationsData>
    {
        public UiApplicationsData()
        {
            Applications = new List<ApplicationModelBase>();
        }

        public List<ApplicationModelBase> Applications { get; set; }
    }
}
