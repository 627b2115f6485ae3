using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace Intel.SBA.Common.UI.Contracts
{
    /// <summary>
    /// Exports a ResourceDictionary that the host merges into the application's resources
    /// (contract "ApplicationResources").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ApplicationResourcesAttribute : ExportAttribute
    {
        public const string ContractNameAttribute = "ApplicationResources";

        public ApplicationResourcesAttribute()
            : base(ContractNameAttribute, typeof(ResourceDictionary))
        {
        }
    }
}
