/*
 * Runs the company-logo page of the wizard, which has two logo slots and a reseller id. Each slot
 * is a DefaultLogoDifrentiator that starts on a shared marker and reports a theme-matched embedded
 * default image until a real image or null is set. LoadDefaultLogos fills the slots from the
 * settings data according to the wizard type, and the browse and remove commands change them. The
 * Validation handler checks required logos, image sizes and the reseller id, then copies both
 * slots' active images into OemLogo and ResellerLogo. Logo1 and Logo2 can only be read after
 * LoadDefaultLogos has created the slots.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Media;
using Intel.SBA.Common;
using System.Management;
using Intel.SBA.Common.Configuration;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.CompanyLogo
{
    /// <summary>
    /// _needToUploadResellerLogo is set when IsSbaWizard finds no logos in the reseller settings,
    /// and only BrowseLogo2Command clears it. While it is set, validation refuses to leave the
    /// page.
    /// </summary>
    [Feature]
    class CompanyLogoViewModel : FeatureViewModel, ILoadableModel
    {
        #region Data Members

        /// <summary>
        /// true if the choosen logo is no the default logo
        /// </summary>
        private bool _canDeleteLogo1;

        /// <summary>
        /// true if the choosen logo is no the default logo
        /// </summary>
        private bool _canDeleteLogo2;

        /// <summary>
        /// true if the wizard is oem wizard, false otherwise
        /// </summary>
        private bool _canEdit;

        /// <summary>
        /// defaul logo differentiator
        /// </summary>
        private DefaultLogoDifrentiator _logo1;

        /// <summary>
        /// defaul logo differentiator
        /// </summary>
        private DefaultLogoDifrentiator _logo2;
        /// <summary>
        /// gets or sets _oemLogoBorder
        /// </summary>
        private int _oemLogoBorder;

        /// <summary>
        /// indicator that the reseller logo needs to be uploaded.
        /// </summary>

        private bool _needToUploadResellerLogo;

        #endregion

        public bool NoOemLogoInSbaWizard 
        {
            get
            {
                // True only under IsSbaWizard with no OEM logo in the shared UiSettingsData.
                // IsOemLogoInSbaWizard is its plain negation, so it is also true outside that
                // wizard.
                return this.IsSbaWizard && ConfigurationWizardViewModelBase.UiSettingsData.OemLogo == null;
            }
        }

        public bool IsOemLogoInSbaWizard
        {
            get { return !NoOemLogoInSbaWizard; }
        }

        /// <summary>
        /// initualizer
        /// </summary>
        public CompanyLogoViewModel()
        {
            Name = Resources_Wizard.CompanyLogoViewModel_COMPANY_LOGOS;
            AvailableEdition = Product.All;
            // The reseller id is read once, at construction, and may be empty.
            ResellerId = GetResellerId();
            Validation += CompanyLogoViewModelValidation;
        }

        /// <summary>
        /// Queries WMI for reseller-id objects and returns the id of the last one found, or an
        /// empty string when none exist or the query fails. A ManagementException is logged at info
        /// level. Any other failure, including a null id value, is logged as an error. Each object
        /// is disposed after its id is read.
        /// </summary>
        public static string GetResellerId()
        {
            string returnValue = string.Empty;
            try
            {
                using (ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(@"\ROOT\Intel_SBA_Info", "SELECT * FROM SBA_ResellerId"))
                {
                    using (ManagementObjectCollection resellerIdObjects = moSearcher.Get())
                    {
                        foreach (ManagementObject mo in resellerIdObjects)
                        {
                            returnValue = mo["id"].ToString();
                            mo.Dispose();
                        }
                    }
                }
             }
            catch (ManagementException mex)
            {
                SbaLogger.Instance.Info("Failed to retrieve reseller id");
                SbaLogger.Instance.Info(mex);
                returnValue = string.Empty;
            }
            catch (Exception ex)
            {
                SbaLogger.Instance.Error("Failed to retrieve reseller id");
                SbaLogger.Instance.Error(ex);
                returnValue = string.Empty;
            }
            return returnValue;
        }
        
        #region Properties

        public SolidColorBrush Background 
        {
            get 
            {
                // Any theme other than Dark gets white, and a new brush is built on every read.
                if (ConfigurationWizardViewModelBase.UiSettingsData.BackgroundColor != BackgroundColorTheme.Dark) 
                {
                    return new SolidColorBrush(Colors.White);
                }
                else 
                {
                    return new SolidColorBrush(Colors.Black);
                }
            }
        }
        
        /// <summary>
        /// gets default logo
        /// </summary>
        public BitmapImage DefaultLogo
        {
            get
            {
                // Picks the same embedded image as DefaultLogoDifrentiator for the current theme,
                // building a new BitmapImage on each read.
                if (ConfigurationWizardViewModelBase.UiSettingsData.BackgroundColor != BackgroundColorTheme.Dark)
                {
                    return new BitmapImage(new Uri("/ValraDex;component/Views/CompanyLogo/Images/intel-logo.png", UriKind.RelativeOrAbsolute));
                }
                return new BitmapImage(new Uri("/ValraDex;component/Views/CompanyLogo/Images/intel_logo_wht.png", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// gets or sets _canEdit
        /// </summary>
        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                _canEdit = value;
                NotifyPropertyChanged("CanEdit");
            }
        }
        /// <summary>
        /// gets or sets _canDeleteLogo1
        /// </summary>
        public bool CanDeleteLogo1
        {
            get { return _canDeleteLogo1; }
            set
            {
                _canDeleteLogo1 = value;
                NotifyPropertyChanged("CanDeleteLogo1");
            }
        }

        /// <summary>
        /// gets or sets _canDeleteLogo2
        /// </summary>
        public bool CanDeleteLogo2
        {
            get { return _canDeleteLogo2; }
            set
            {
                _canDeleteLogo2 = value;
                NotifyPropertyChanged("CanDeleteLogo2");
            }
        }

        /// <summary>
        /// gets or sets _oemLogoBorder
        /// </summary>
        public int OemLogoBorder
        {
            get { return _oemLogoBorder; }
            set
            {
                _oemLogoBorder = value;
                NotifyPropertyChanged("OemLogoBorder");
            }
        }

        /// <summary>
        /// gets true if the reset to defaul buttoun should visible, false otherwise
        /// </summary>
        public bool ShowRestoreDefault
        {

            get {
                // The restore-default button shows only in the OEM wizard.
                return IsOemWizard;
            }
        }


        

        /// <summary>
        /// gets or sets _logo1
        /// </summary>
        public BitmapImage Logo1
        {
            // Reading before LoadDefaultLogos has created _logo1 throws NullReferenceException.
            // After that it yields a default image, the set image, or null after removal.
            get { return _logo1.ActiveLogo; }
            set
            {
                _logo1.ActiveLogo = value;
                CanDeleteLogo1 = !(_logo1 == null);
                NotifyPropertyChanged("Logo1");
            }
        }

        /// <summary>
        /// gets or sets _logo2
        /// </summary>
        public BitmapImage Logo2
        {
            get { return _logo2.ActiveLogo; }
            set
            {
                _logo2.ActiveLogo = value;
                CanDeleteLogo2 = !(_logo2 == null);
                NotifyPropertyChanged("Logo2");
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// gets the browse logo 1 command
        /// </summary>
        public ICommand BrowseLogo1Command
        {
            get
            {
                // An oversized file leaves the current logo unchanged after a warning. The file is
                // loaded by absolute URI, and any exception shows its message and is logged.
                return new RelayCommand(param =>
                {
                    try
                    {
                        OpenFileDialog dialog = new OpenFileDialog
                                                    {
                                                        Title = Resources_Wizard.ProductName,
                                                        Filter = LocalizedMessages.GetMessage(MessagesId.ImageFilter),
                                                        RestoreDirectory = true
                                                    };
                        bool? resultDialogFile = dialog.ShowDialog();
                        if (resultDialogFile != null && (bool)resultDialogFile)
                        {
                            if(!ValidationUtils.ValidateMaxImageSize(dialog.FileName))
                            {
                               MessageBoxView.WizardWarn(Intel.SBA.Common.UI.Properties.Resources.Image_size_too_big );
                                return;
                            }
                            Logo1 = new BitmapImage(new Uri(dialog.FileName, UriKind.Absolute));
                         
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBoxView.WizardError(ex.Message);
                        SbaLogger.Instance.Error(ex);
                    }
                });
            }
        }
        /// <summary>
        /// gets the browse logo 2 command
        /// </summary>
        public ICommand BrowseLogo2Command
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        OpenFileDialog dialog = new OpenFileDialog
                                                    {
                                                        Title = Resources_Wizard.ProductName,
                                                        Filter = LocalizedMessages.GetMessage(MessagesId.ImageFilter),
                                                        RestoreDirectory = true
                                                    };
                        bool? resultDialogFile = dialog.ShowDialog();
                        if (resultDialogFile != null && (bool)resultDialogFile)
                        {
                            if (!ValidationUtils.ValidateMaxImageSize(dialog.FileName))
                            {
                               MessageBoxView.WizardWarn(Intel.SBA.Common.UI.Properties.Resources.Image_size_too_big);
                                return;
                            }
                            Logo2 = new BitmapImage(new Uri(dialog.FileName, UriKind.Absolute));
                            // Choosing a reseller logo clears the flag that LoadDefaultLogos sets
                            // when the reseller settings had no logos, so validation can accept
                            // Logo2.
                            _needToUploadResellerLogo = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBoxView.WizardError(ex.Message);
                        SbaLogger.Instance.Error(ex);
                    }
                });
            }
        }
        /// <summary>
        /// gets the remove logo 1 command
        /// </summary>
        public ICommand RemoveLogo1Command
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Stores null rather than the default marker, so the slot reads as empty and
                    // not as the default. The next line is needed because the Logo1 setter has
                    // just set CanDeleteLogo1 to true.
                    Logo1 = null;
                    CanDeleteLogo1 = false;
                });
            }
        }
        /// <summary>
        /// gets the remove logo 2 command
        /// </summary>
        public ICommand RemoveLogo2Command
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Same as logo 1: the slot becomes empty, and the deletable flag is reset
                    // after the setter raised it.
                    Logo2 = null;
                    CanDeleteLogo2 = false;
                });
            }
        }

        /// <summary>
        /// gets the restore default command
        /// </summary>
        public ICommand RestoreDefaultCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Rebuilds both slots from the settings data. Logo 2 stays deletable, and logo
                    // 1 becomes undeletable except under IsSbaUpdate. Under IsSbaWizard with no
                    // reseller-settings logos, this also sets _needToUploadResellerLogo again.
                    LoadDefaultLogos();
                    CanDeleteLogo2 = true;
                    if (!IsSbaUpdate) CanDeleteLogo1 = false;

                });
            }
        }
        #endregion

        #region methodes


        private void CompanyLogoViewModelValidation(object sender, CancelEventArgs e)
        {
            e.Cancel = !ValidateLogosAndResellerId();
        }

        /// <summary>
        /// validates the chosen logos and the reseller id
        /// </summary>
        private bool ValidateLogosAndResellerId()
        {

            // Only the OEM wizard requires logo 1. A slot still on its default marker is not null
            // here, so only a removed logo 1 fails.
            if (IsOemWizard && Logo1 == null)
            {
                MessageBoxView.WizardWarn(Resources_Wizard.MissingOemLogo);
                return false;
            }

            // Runs for every wizard type; outside the OEM wizard a removed Logo1 stays empty.
            // Embedded default logos pass their pack URI here.
            if (Logo1 != null && !ValidationUtils.ValidateMaxImageSize(Logo1.UriSource))
            {
                MessageBoxView.WizardWarn(Intel.SBA.Common.UI.Properties.Resources.Image_size_too_big);
                return false;
            }
            if (IsSbaWizard)
            {
                try
                {
                    // Logo2 is null after removal or when LoadDefaultLogos cleared it. The flag
                    // keeps this check failing until BrowseLogo2Command clears it.
                    if (Logo2 == null || _needToUploadResellerLogo)
                    {
                        MessageBoxView.WizardWarn(Resources_Wizard.MissingResellerLogo);
                        return false;
                    }
                    if (!ValidationUtils.ValidateMaxImageSize(Logo2.UriSource))
                    {
                        MessageBoxView.WizardWarn(Intel.SBA.Common.UI.Properties.Resources.Image_size_too_big);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from these checks are logged, and validation carries on to the
                    // reseller id instead of blocking the page.
                    SbaLogger.Instance.Error(ex);
                }
                
            }


            // A non-empty reseller id must parse as an Int32. "12345" passes, while "12a", or
            // "99999999999", which overflows, shows the invalid-id warning.
            if(!StringUtils.IsNullOrEmpty(ResellerId))
            {
                try
                {
                    Int32.Parse(ResellerId);
                }
                catch (Exception)
                {
                    MessageBoxView.WizardWarn(Resources_Wizard.InvalidResellerIDMessage);
                    return false;
                }
                
            }


            // Reached only when every check passes. A slot still on its marker stores a freshly
            // built default image, and a removed slot stores null.
            OemLogo=_logo1.ActiveLogo;
            ResellerLogo=_logo2.ActiveLogo;

            return true;
        }

        /// <summary>
        /// load the vm logic
        /// </summary>
        void ILoadableModel.Load()
        {
            // Runs only until the page has been validated, so a later load keeps the user's logos.
            // Both branches make logo 1 undeletable and logo 2 deletable; they differ only in the
            // OEM logo border, 0 under IsSbaUpdate and 1 otherwise.
            if (!IsFeatureValidated)
            {
                LoadDefaultLogos();
                CanEdit = IsOemWizard;
                if (IsSbaUpdate)
                {
                    CanDeleteLogo1 = false;
                    CanDeleteLogo2 = true;
                    OemLogoBorder = 0;
                }
                else
                {
                    CanDeleteLogo1 = false;
                    CanDeleteLogo2 = true;
                    OemLogoBorder = 1;
                }
            }
        }


        /// <summary>
        /// load the default logos
        /// </summary>
        private void LoadDefaultLogos()
        {
            // Fresh holders start on the default marker, so any slot not assigned below shows the
            // default image.
            _logo1 = new DefaultLogoDifrentiator(this);
            _logo2 = new DefaultLogoDifrentiator(this);
            // The first matching wizard type picks the sources: OEM, then IsSbaWizard, then
            // IsSbaUpdate. IsSbaUpdate gives logo 1 an embedded placeholder. With none of them,
            // both slots stay on the default.
            if (IsOemWizard)
            {
               // Logo 1 takes the settings' OEM logo even when that is null, which shows an empty
               // slot rather than the default. Logo 2 stays on the default unless a reseller logo
               // exists.
               Logo1 = UiSettingsData.OemLogo;
               if (UiSettingsData.ResellerLogo != null)
               {
                   Logo2 = UiSettingsData.ResellerLogo;
               }
            }
            else if(IsSbaWizard)
            {
                // With no logos in the reseller settings, logo 2 is cleared and must be uploaded.
                // Logo 1 falls back to the shared settings' OEM logo if that is within the size
                // limit.
                if(ResellerUiSettingsData.OemLogo == null && ResellerUiSettingsData.ResellerLogo == null)
                {
                    _needToUploadResellerLogo = true;
                    Logo2 = null;
                    if (ConfigurationWizardViewModelBase.UiSettingsData.OemLogo != null)
                    {
                       
                        if (!ValidationUtils.ValidateMaxImageSize(
                            ConfigurationWizardViewModelBase.UiSettingsData.OemLogo.UriSource))
                        {
                            MessageBoxView.WizardWarn(
                                Intel.SBA.Common.UI.Properties.Resources.Image_size_too_big);
                            // This return leaves logo 1 on the default and skips the final
                            // notifications; Logo2's setter has already raised its own.
                            return;
                        }
                        Logo1 = ConfigurationWizardViewModelBase.UiSettingsData.OemLogo;
                    }
                }
                else
                {
                    if (ResellerUiSettingsData.OemLogo != null)
                    {
                        // An oversized OEM logo leaves its slot on the default; the reseller logo
                        // below still loads.
                        if(!ValidationUtils.ValidateMaxImageSize(ResellerUiSettingsData.OemLogo.UriSource))
                        {
                            MessageBoxView.WizardWarn(Intel.SBA.Common.UI.Properties.Resources.Image_size_too_big);
                        }
                        else
                        {
                            Logo1 = ResellerUiSettingsData.OemLogo;
                        }
                    }
                    if (ResellerUiSettingsData.ResellerLogo != null)
                    {
                        if (!ValidationUtils.ValidateMaxImageSize(ResellerUiSettingsData.ResellerLogo.UriSource))
                        {
                            MessageBoxView.WizardWarn(Intel.SBA.Common.UI.Properties.Resources.Image_size_too_big);
                            // Leaves logo 2 on the default; logo 1 was already handled above.
                            return;
                        }
                        Logo2 = ResellerUiSettingsData.ResellerLogo;
                    }
                }  
            }
            else
             if (IsSbaUpdate)
               Logo1 = new BitmapImage(new Uri("/ValraDex;component/Views/CompanyLogo/Images/CompanyLogo.png", UriKind.RelativeOrAbsolute));
            
            
            // The early returns above skip these two notifications, but every Logo setter used on
            // the way has already raised its own.
            NotifyPropertyChanged("Logo1");
            NotifyPropertyChanged("Logo2");
        }

        /// <summary>
        /// defauld logo differentiator internal class
        /// </summary>
        private class DefaultLogoDifrentiator
        {
            /// <summary>
            /// Shared sentinel meaning "show the default"; it is only ever compared against, never
            /// displayed.
            /// </summary>
            private static readonly BitmapImage DefaultLogoMarker = new BitmapImage();
            private readonly CompanyLogoViewModel _companyLogoViewModel;
            private BitmapImage _bitmap;


            /// <summary>
            /// initializer
            /// </summary>
            public DefaultLogoDifrentiator(CompanyLogoViewModel companyLogoViewModel)
            {
                _companyLogoViewModel = companyLogoViewModel;
                _bitmap = DefaultLogoMarker;
            }

            /// <summary>
            /// gets or sets current active logo
            /// </summary>
            public BitmapImage ActiveLogo
            {
                // While the marker is held, each read builds a new default image for the current
                // theme, so a theme change shows without resetting the slot. A stored null is
                // returned as null.
                get
                {
                    if (DefaultLogoMarker.Equals(_bitmap))
                    {
                        if (ConfigurationWizardViewModelBase.UiSettingsData.BackgroundColor != BackgroundColorTheme.Dark)
                        {
                            return new BitmapImage(new Uri("/ValraDex;component/Views/CompanyLogo/Images/intel-logo.png", UriKind.RelativeOrAbsolute));
                        }
                        return new BitmapImage(new Uri("/ValraDex;component/Views/CompanyLogo/Images/intel_logo_wht.png", UriKind.RelativeOrAbsolute));
                    }
                    return _bitmap;
                }
                // Any value, null included, replaces the marker; only a new holder goes back to
                // the default.
                set { _bitmap = value; }
            }
        }
        #endregion
    }
}
