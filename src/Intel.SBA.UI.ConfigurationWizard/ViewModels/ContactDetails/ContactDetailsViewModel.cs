/*
 * Backs the wizard page where the company contact details are edited: company name, support phone,
 * email, website and mailing address. ILoadableModel.Load fills the fields from the reseller
 * settings, then from the shared wizard settings, then falls back to a default phone number.
 * NevigationLoad reads the length limits for each field. The phone field starts locked, and
 * ControlSupportPhoneCommand switches it between edit mode and the restored default. On the base
 * Validation event, the handler checks the fields and either cancels or stores a new
 * ContactDetails in the OEM or SBA settings.
 */
#region Imports

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.Utils;

#endregion

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.ContactDetails
{
    [Feature]
    internal class ContactDetailsViewModel : FeatureViewModel, ILoadableModel
    {
        private string _companyMailingAddress;
        private string _companyName;
        private string _companyWebsite;
        private string _supportEmail;
        private string _supportPhoneNumber;
        private string _supportPhoneButtonName;
        /// <summary>
        /// Locked state of the phone field; Load and the restore branch of
        /// ControlSupportPhoneCommand set it to true.
        /// </summary>
        private bool _isReadOnlySupportPhoneNumber;


        public ContactDetailsViewModel()
        {
            Name = Resources_Wizard.ContactDetailsViewModel_CONTACT_DETAILS;
            AvailableEdition = Product.All;

            // The handler both validates and saves, so the Validation event is where edits reach
            // the settings objects.
            Validation += ContactDdetailsViewModelValidation;

            // Starts the fields as empty strings so the setters run: CompanyWebsite sets
            // IsCompanyWebsiteNotEmpty to false and SupportPhoneNumber computes the URL flag.
            // CompanyMailingAddress and SupportPhoneButtonName stay null until Load assigns them.
            CompanyName = "";
            SupportPhoneNumber = "";
            SupportEmail = "";
            CompanyWebsite = "";
        }

        /// <summary>
        /// The max-length properties stay 0 until NevigationLoad assigns them, and their setters
        /// raise no change notification.
        /// </summary>
        public int FieldContactDetailsCompanyNameMaxLength { get; set; }

        public int FieldContactDetailsSupportPhoneMaxLength { get; set; }

        public int FieldContactDetailsEmailMaxLength { get; set; }

        public int FieldContactDetailsWebsiteMaxLength { get; set; }

        public int FieldContactDetailsMalingAddressMaxLength { get; set; }

        /// <summary>
        /// Reads every limit again from ValidationUtils on each call, one FieldType per property.
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            FieldContactDetailsCompanyNameMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.CompanyName);
            FieldContactDetailsSupportPhoneMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.SupportPhone);
            FieldContactDetailsEmailMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.Email);
            FieldContactDetailsWebsiteMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.CompanyWebSite);
            FieldContactDetailsMalingAddressMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.MailingAddress);
        }

        public string CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; NotifyPropertyChanged("CompanyName"); }
        }

        public string SupportPhoneNumber
        {
            get { return _supportPhoneNumber; }
            set
            {
                _supportPhoneNumber = value;
                // The URL flag is recomputed on every assignment, including the default string set
                // by Load and by the command.
                if (WindowsUtils.IsTextContainWebSite(_supportPhoneNumber))
                {
                    IsSupportPhoneNumberContainsURL = true;
                }
                else
                {
                    IsSupportPhoneNumberContainsURL = false;
                }

                NotifyPropertyChanged("SupportPhoneNumber");
            }
        }

        public string SupportEmail
        {
            get { return _supportEmail; }
            set
            {
                // A null value is ignored and the previous value kept with no notification, so a
                // null email from Load leaves the constructor's empty string.
                if (value == null)
                {
                    return;
                }

                 // Stored already trimmed, so validation and the saved ContactDetails both see the
                 // trimmed text.
                 _supportEmail = StringUtils.TrimStringWhiteSpace(value); 
                NotifyPropertyChanged("SupportEmail");
            }
        }
        public string CompanyWebsite
        {
            get { return _companyWebsite; }
            set
            {
                // Unlike SupportEmail, a null website is stored as null and only non-null values
                // are trimmed.
                _companyWebsite = value;
                if (_companyWebsite != null)
                {
                    _companyWebsite = StringUtils.TrimStringWhiteSpace(_companyWebsite);
                }

                // The flag follows the trimmed value, so an input of only spaces gives false.
                if (StringUtils.IsNullOrEmpty(_companyWebsite))
                {
                    IsCompanyWebsiteNotEmpty = false;
                }
                else
                {
                    IsCompanyWebsiteNotEmpty = true;
                }

                NotifyPropertyChanged("CompanyWebsite");
            }
        }
        public string CompanyMailingAddress
        {
            get { return _companyMailingAddress; }
            set { _companyMailingAddress = value; NotifyPropertyChanged("CompanyMailingAddress"); }
        }

        public string SupportPhoneButtonName
        {
            get { return _supportPhoneButtonName; }
            set { _supportPhoneButtonName = value; NotifyPropertyChanged("SupportPhoneButtonName"); }
        }


        public bool IsReadOnlySupportPhoneNumber
        {
            get { return _isReadOnlySupportPhoneNumber; }
            set { _isReadOnlySupportPhoneNumber = value; NotifyPropertyChanged("IsReadOnlySupportPhoneNumber"); }
        }


        public ICommand ControlSupportPhoneCommand
        {
            get
            {
                // A new RelayCommand is built on every get.
                return new RelayCommand(
                    param =>
                    {
                        // A toggle keyed on the button label. Showing ReplaceString: the label
                        // becomes RestoreDefaultString and the field unlocks for editing.
                        // Otherwise the typed number is overwritten with the default, the label
                        // goes back to ReplaceString and the field locks.
                        if (SupportPhoneButtonName.CompareTo(Resources_Wizard.ReplaceString) == 0)
                        {
                            SupportPhoneButtonName = Resources_Wizard.RestoreDefaultString;
                            IsReadOnlySupportPhoneNumber = false;
                        }
                        else
                        {
                            SupportPhoneNumber = Resources_Wizard.SupportPhoneNumberDefaultString;
                            SupportPhoneButtonName = Resources_Wizard.ReplaceString;
                            IsReadOnlySupportPhoneNumber = true;
                        }
                    });
            }
        }

        void ILoadableModel.Load()
        {
            // Reseller data wins only when its ContactDetails exists and its CompanyName is not
            // blank after trimming. The other four fields are then copied as they are, even if
            // empty.
            if (ResellerUiSettingsData.ContactDetails != null && !StringUtils.IsTrimmedStringNullOrEmpty(ResellerUiSettingsData.ContactDetails.CompanyName))
            {
                CompanyName         = ResellerUiSettingsData.ContactDetails.CompanyName;
                SupportPhoneNumber  = ResellerUiSettingsData.ContactDetails.SupportPhoneNumber;
                SupportEmail        = ResellerUiSettingsData.ContactDetails.SupportEmail;
                CompanyWebsite      = ResellerUiSettingsData.ContactDetails.CompanyWebsite;
                CompanyMailingAddress = ResellerUiSettingsData.ContactDetails.CompanyMailingAddress;
            }
            else if (ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails != null && !StringUtils.IsTrimmedStringNullOrEmpty(ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.CompanyName))
            {
                CompanyName           = ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.CompanyName;
                SupportPhoneNumber    = ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.SupportPhoneNumber;
                SupportEmail          = ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.SupportEmail;
                CompanyWebsite        = ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.CompanyWebsite;
                CompanyMailingAddress = ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.CompanyMailingAddress;
            }
            else
            {
                // With no usable source, only the phone gets a value, and the other fields keep
                // the constructor's empty strings.
                SupportPhoneNumber = Resources_Wizard.SupportPhoneNumberDefaultString;
            }
            // Runs for every branch, so even a loaded custom number starts locked with the Replace
            // label.
            IsReadOnlySupportPhoneNumber = true;
            SupportPhoneButtonName       = Resources_Wizard.ReplaceString;
        }

        private void ContactDdetailsViewModelValidation(object sender, CancelEventArgs e)
        {
            // Validation reports its own warning, so a cancel here needs no further message.
            e.Cancel = !ValidateContactDdetails();

            if (!e.Cancel)
            {
                try
                {
                    // Builds a fresh object from the current property values each time validation
                    // passes.
                    var contactDetails = new Common.Configuration.ContactDetails
                                               {
                                                   CompanyName = CompanyName,
                                                   SupportPhoneNumber = SupportPhoneNumber,
                                                   SupportEmail = SupportEmail,
                                                   CompanyWebsite = CompanyWebsite,
                                                   CompanyMailingAddress = CompanyMailingAddress
                                               };

                    // OEM wizards store into UiSettingsData and SBA wizards into
                    // ResellerUiSettingsData. If neither flag is set, the object is discarded and
                    // validation still succeeds.
                    if (IsOemWizard)
                    {
                        UiSettingsData.ContactDetails = contactDetails;
                    }
                    else if(IsSbaWizard)
                    {
                        ResellerUiSettingsData.ContactDetails = contactDetails;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or storing is shown, logged and turned into a
                    // cancel, so no failure escapes the event.
                    MessageBoxView.WizardError(ex.Message);
                    SbaLogger.Instance.Error(ex);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing exactly one warning. Company
        /// name and phone are required, and at least one of email or website must be present. Each
        /// one that is present must also be valid. For example, a blank email with a filled website
        /// passes the third check, skips the email check, and is then decided by
        /// WindowsUtils.IsValidwebsite.
        /// </summary>
        private bool ValidateContactDdetails()
        {
            if (StringUtils.IsTrimmedStringNullOrEmpty(CompanyName))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.MissingCompanyNameInContactDetails);
                return false;
            }
            if (StringUtils.IsTrimmedStringNullOrEmpty(SupportPhoneNumber))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.MissingSupportPhoneNumbersInContactDetails);
                return false;
            }
            if (StringUtils.IsTrimmedStringNullOrEmpty(SupportEmail) &&
                StringUtils.IsTrimmedStringNullOrEmpty(CompanyWebsite))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.MissingSupportEmailAndWebsiteInContactDetails);
                return false;
            }
            if (!(StringUtils.IsTrimmedStringNullOrEmpty(SupportEmail)) &&
                (!MailValidation.IsValidEmail(SupportEmail)))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.InvalidSupportEmailInContactDetails);
                return false;
            }
            if (!(StringUtils.IsTrimmedStringNullOrEmpty(CompanyWebsite)) &&
                (!WindowsUtils.IsValidwebsite(CompanyWebsite)))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.ContactDetailsViewModel_ValidateContactDdetails_Company_Web_Site_is_not_a_valid_URL);
                return false;
            }
            return true;
        }
    }
}
