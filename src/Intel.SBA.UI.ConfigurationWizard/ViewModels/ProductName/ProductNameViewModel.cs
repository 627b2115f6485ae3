using System;
using System.ComponentModel;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.ProductName
{
    /// <summary>
    /// OEM-only wizard page that renames the product (UiSettingsData.ProductName). An empty name
    /// keeps the product's own name; the later pages (accent colour, licence, icons) follow it.
    /// </summary>
    [Feature]
    internal class ProductNameViewModel : FeatureViewModel, ILoadableModel
    {
        private string _productName;

        public ProductNameViewModel()
        {
            Name = Resources_Wizard.ProductNameViewModel_PRODUCT_NAME;
            AvailableEdition = Product.Oem;
            Validation += ProductNameViewModelValidation;
        }

        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                NotifyPropertyChanged("ProductName");
            }
        }

        public int ProductNameMaxLength
        {
            get { return ValidationUtils.GetMaxLengthOfField(FieldType.ProductName); }
        }

        /// <summary>A renamed product must not carry the Intel name (any case).</summary>
        public static bool CheckIfProductNameDontIncludesIntel(string productName)
        {
            return productName.IndexOf("intel", StringComparison.OrdinalIgnoreCase) < 0;
        }

        public void Load()
        {
            ProductName = UiSettingsData.ProductName;
        }

        private void ProductNameViewModelValidation(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            if (!StringUtils.IsTrimmedStringNullOrEmpty(ProductName) && !CheckIfProductNameDontIncludesIntel(ProductName))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.LanguageToTranslate_ValidationFieldTypesToErrorDictionary_Product_Name_With_Intel);
                e.Cancel = true;
                return;
            }

            // Storing null means the product keeps its own name.
            UiSettingsData.ProductName = StringUtils.IsTrimmedStringNullOrEmpty(ProductName) ? null : ProductName.Trim();
        }
    }
}
