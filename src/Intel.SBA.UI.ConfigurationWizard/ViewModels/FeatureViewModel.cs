using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels {
    /// <summary>
    /// FeatureViewModel Description:
    /// ----------------------------
    /// - FeatureViewModel is the base class of the CW features, extends from ConfigurationWizardViewModelBase
    /// - The Feature ViewModel represent a specific CW feature
    /// - The Feature would be visible in the CW if its available edition contains the current product
    /// </summary>
    internal class FeatureViewModel : ConfigurationWizardViewModelBase
	{
		#region Variables

        /// <summary>
        /// Specify the visibility and the Navigating status of the Feature
        /// </summary>
        private Product _availableEdition;
        private string _name;

        /// <summary>
        /// This is a static list which is set the sort order by it index
        /// And then all the logic uses this property to handle the ordering
        /// </summary>
        protected static readonly List<string> FeaturesList = new List<string>()
            {
                Resources_Wizard.WelcomeViewModel_WELCOME,
                Resources_Wizard.BackgroundColorViewModel_BACKGROUND_COLOR,
                Resources_Wizard.ProductNameViewModel_PRODUCT_NAME,
                Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT,
                Resources_Wizard.ProductIconViewModell_PRODUCT_ICON,
                Resources_Wizard.CompanyLogoViewModel_COMPANY_LOGOS,
                Resources_Wizard.AccentColorViewModel_ACCENT_COLOR,
                Resources_Wizard.BackupRestoreViewModel_DATA_BACKUP_AND_RESTORE,
                Resources_Wizard.PcHealthApplicationNameUpperCase,
                Resources_Wizard.SoftwareMonitorViewModel_SOFTWARE_MONITOR,
                Resources_Wizard.AppsViewModel_INTEL_SBA_APPS,
                Resources_Wizard.CustomAppsViewModell_CUSTOM_APPS,
                Resources_Wizard.OrderingAppsViewModel_ORDERING_OF_APPS,
                Resources_Wizard.ContactDetailsViewModel_CONTACT_DETAILS,
                Resources_Wizard.Scale_Installer,
                Resources_Wizard.LocalizationViewModel_LocalizationViewModel_LOCALIZATION,
                Resources_Wizard.LocalizationDetailsViewModel_LOCALIZATION_DETAILS,
                Resources_Wizard.CertificateViewModel_CERTIFICATE,
                Resources_Wizard.SetupCompleteViewModel_SETUP_COMPLETE
            };
        private int _sortOrder;

        /// <summary>
        /// Last selected certificate data
        /// </summary>
        private static Certificate.CertificateData _selectedCertData;

        /// <summary>
        /// Compact the "NeedCertificate" status of this Feature
        /// This property is responsible for the packaging progress
        /// </summary>
        private bool _needCertificate;

        #endregion

        #region Events

        /// <summary>
        /// This event raised when the validation of the feature occur
        /// This event responsible for the feature validation logic
        /// </summary>
        public event EventHandler<System.ComponentModel.CancelEventArgs> Validation;   
        
        /// <summary>
        /// Raised when the feature complete their configuration
        /// </summary>
        public event EventHandler<EventArgs<bool>> FeatureComplete;

        /// <summary>
        /// Raised the 'FeatureComplete' event
        /// </summary>
        /// <param name="e"></param>
        protected void OnFeatureComplete(EventArgs<bool> e)
        {
            // Copying the delegate into a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            EventHandler<EventArgs<bool>> handler = FeatureComplete;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raised the 'Validation' event
        /// </summary>
        /// <param name="e"></param>
        protected void OnValidation(CancelEventArgs e)
        {
            // The local copy keeps the null check and the call on the same delegate instance, even
            // if subscribers change in between.
            EventHandler<CancelEventArgs> handler = Validation;

            if (handler != null)
            {
                // Every subscriber gets the same CancelEventArgs, so any one of them setting
                // Cancel marks the whole feature as not validated.
                handler(this, e);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the selected custom signing certificate
        /// </summary>
        public static X509Certificate2 SelectedCert
        {
            get
            {
                // A blank or whitespace-only path is treated the same as no selection, and no
                // certificate is loaded.
                if (SelectedCertData == null 
                    || StringUtils.IsTrimmedStringNullOrEmpty(SelectedCertData.CertificatePath))
                {
                    return null;
                }
                else
                {
                    // Each read of this property opens the certificate file again and returns a
                    // new X509Certificate2 object, so a wrong path or password throws here on
                    // every access.
                    return new X509Certificate2(SelectedCertData.CertificatePath, SelectedCertData.CertificatePassword);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected custom siging certificate
        /// </summary>
        public static Certificate.CertificateData SelectedCertData
        {
            // The selection is static, so every feature view model shares one signing certificate
            // choice.
            get { return _selectedCertData; }
            set { _selectedCertData = value; }
        }


        /// <summary>
        /// Name of Feature
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;

                // Save the Sort Order by the FeatureList
                // The Logic is to list it index from the list initialization
                SortOrder = FeaturesList.IndexOf(_name);

                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// This Property Sort the feature between all others by order
        /// </summary>
        public int SortOrder
        {
            get { return _sortOrder; }
            set
            {
                // Zero is accepted here, so the first entry of FeaturesList (the welcome step)
                // gets sort order 0.
                if (value < 0)
                {
                    throw new InvalidOperationException(Resources_Wizard.FeatureViewModel_SortOrder_The_sort_order_value_must_have_a_value_greater_than_0_);
                }

                _sortOrder = value;

                NotifyPropertyChanged("SortOrder");
            }
        }


        /// <summary>
        /// In Which Edition the feature appears
        /// </summary>
        public Product AvailableEdition
        {
            get { return _availableEdition; }
            set
            {
                _availableEdition = value;
                NotifyPropertyChanged("AvailableEdition");
            }
        }


        /// <summary>
        /// Does the Feature need a certificate for the package signing
        /// 
        /// This is actually the field which represent the bits of "isSigned" packaging files
        /// and if true the first screen will ask - you want a custom publisher
        /// </summary>
        public bool NeedCertificate
        {
            get { return _needCertificate; }
            set
            {
                _needCertificate = value;
                NotifyPropertyChanged("NeedCertificate");
            }
        }

        /// <summary>
        /// Is this the SBA Wizard
        /// </summary>
        public bool IsSbaWizard
        {
            get
            {
                // CurrentProduct is treated as a set of flags, so more than one of these wizard
                // checks can be true at the same time.
                return (CurrentProduct & Product.Sba) == Product.Sba;
            }
        }

        /// <summary>
        /// Is the current feature visible in the SBA Wizard
        /// </summary>
        public bool IsAvailableInSbaWizard
        {
            get
            {
                return IsSbaWizard && IsFeatureAvailable;
            }
        }

        /// <summary>
        /// Is this the SBA Update Wizard
        /// </summary>
        public bool IsSbaUpdate
        {
            get
            {
                return (CurrentProduct & Product.SbaUpdate) == Product.SbaUpdate;
            }
        }

        /// <summary>
        /// Is this the OEM Wizard
        /// </summary>
        public bool IsOemWizard
        {
            get
            {
                return (CurrentProduct & Product.Oem) == Product.Oem;
            }
        }

        /// <summary>
        /// Is this the Not OEM Wizard
        /// </summary>
        public bool IsNotOemWizard
        {
            get
            {
                return !IsOemWizard;
            }
        }

        /// <summary>
        /// Is the current feature visible in the OEM Wizard
        /// </summary>
        public bool IsAvailableInOemWizard
        {
            get
            {
                return IsOemWizard && IsFeatureAvailable;
            }
        }

        /// <summary>
        /// Is the current feature visible in the SBA Update Wizard
        /// </summary>
        public bool IsAvailableInSbaUpdateWizard
        {
            get
            {
                return IsSbaUpdate && IsFeatureAvailable;
            }
        }


        /// <summary>
        /// Returns the answer if the CW is in the available edition for it
        /// </summary>
        public bool IsFeatureAvailable
        {
            get
            {
                // The feature is available only when AvailableEdition contains every flag set in
                // CurrentProduct. For example, Product.All matches any product, while Product.Oem
                // matches only when CurrentProduct has no flags other than Oem.
                return (AvailableEdition & CurrentProduct) == CurrentProduct;
            }
        }
        #endregion

        /// <summary>
        /// Run the "validation" function for the feature, and raise the FeatureComplete event
        /// </summary>
        internal virtual void Validate()
        {
            var e = new CancelEventArgs();

            OnValidation(e);
            // This is set before the early return, so a failed validation clears a flag that an
            // earlier pass had set.
            IsFeatureValidated = !e.Cancel;

            if (e.Cancel)
            {
                return;
            }

            // FeatureComplete is raised only when no validation handler cancelled.
            OnFeatureComplete(new EventArgs<bool>(true));
        }

        /// <summary>
        /// Called when the wizard navigates to the feature
        /// </summary>
        /// <param name="svw"> the ShellViewModel that refrenece the Nevigation methods</param>
        internal virtual void NevigationLoad(ShellViewModel svw)
        {            
        }

        /// <summary>
        /// Does this Feature already validateed
        /// </summary>
        public bool IsFeatureValidated { get; set; }
    }
}
