using System;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.ProductName
{
    /// <summary>
    /// The "Product name" page. Here: the rule a product name must keep.
    /// </summary>
    internal class ProductNameViewModel : FeatureViewModel
    {
        /// <summary>A renamed product must not carry the Intel name (any case).</summary>
        public static bool CheckIfProductNameDontIncludesIntel(string productName)
        {
            return productName.IndexOf("intel", StringComparison.OrdinalIgnoreCase) < 0;
        }
    }
}
