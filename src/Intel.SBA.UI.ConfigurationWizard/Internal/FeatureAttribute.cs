/*
 * Applying this attribute exports a class to MEF under one fixed contract name, typed as
 * FeatureViewModel.
 */
using System.ComponentModel.Composition;
using Intel.SBA.UI.ConfigurationWizard.ViewModels;

namespace Intel.SBA.UI.ConfigurationWizard.Internal
{
    internal class FeatureAttribute : ExportAttribute
    {
        /// <summary>
        /// Imports must use this same name to receive these exports.
        /// </summary>
        public const string ContractNameAttribute = "FeatureAttribute";

        public FeatureAttribute()
            : base(ContractNameAttribute, typeof(FeatureViewModel))
        {
        }
    }
}
