/*
 * Holds the wizard's shared state and the data it edits. Nearly all of it sits in static fields,
 * so every page view model built on this base sees the same values. The data properties load their
 * XML on first read from paths built on GlobalApplicationInfo.ApplicationDataPath and keep the
 * result for the rest of the run. The extraction methods unpack an existing setup package into a
 * temp folder and point ApplicationDataPath at its extracted Theme folder, so later loads read the
 * imported files. Extraction must therefore run before any data property is first read, because
 * values already cached are never reloaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Common.UI;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.Utils;
using Microsoft.Deployment.Compression.Cab;
using Intel.SBA.SoftwareMonitor.UI.ViewModel;
using PCHealthCenterCommon = Intel.SBA.PCHealthCenter.Common;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Xml.XPath;
using System.Windows.Automation;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels
{
    /// <summary>
    /// Instance properties here often wrap static fields, so a value set through one page object
    /// can be read through any other.
    /// </summary>
    public class ConfigurationWizardViewModelBase : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Fallback product name, used when the loaded UI settings are missing or have a blank
        /// ProductName.
        /// </summary>
        public const string IntelRSmallBusinessAdvantage = "Intel(R) Small Business Advantage";
        private static Internal.Product _currentProduct;
        private static bool _isIntelSbaInstalled;

        private static UiSettingsData _uiSettingsData;
        private static ResellerUiSettingsData _resellerUiSettingsData;
        private static string _originalProductName;
        private static string _originalDesktopIconString;
        private static UiApplicationsData _uiCustomApplicationsData;
        private static UiApplicationsData _uiIntelDefaultApplicationsData;
        private static UiAllApplicationsData _uiAllApplicationsData;

        private static SoftwareMonitorXmlData _alreadyExistSoftwareMonitorData;
        private static SoftwareMonitorXmlData _nonIntelSoftwareMonitor;
        private static SoftwareMonitorXmlData _newSoftwareMonitorData;
        private static SoftwareMonitorOrderAndDefaultData _softwareMonitorOrderAndDefaultData;

        /// <summary>
        /// This is an instance field, unlike the other health center caches, so each view model
        /// object loads and keeps its own copy of the Intel tasks.
        /// </summary>
        private PCHealthCenterCommon.HealthCenterUiData _intelHealthCenterTasksUiData;
        private static PCHealthCenterCommon.HealthCenterUiData _nonIntelHealthCenterTasksUiData;
        private static PCHealthCenterCommon.HealthCenterUiData _alreadyExistHealthCenterUiData;
        private static PCHealthCenterCommon.HealthCenterUiData _newHealthCenterUiData;
        private static PCHealthCenterCommon.HealthCenterOrderAndDefaultData _healthCenterOrderAndDefaultData;
        private static ApplicationModelBase _backupReplacmentApp;
        private static bool _backupReplacmentAppChanged;
        private static BitmapImage _oemLogo;
        private static BitmapImage _resellerLogo;

        private static bool _isIntelAppsChanged;
        private static bool _usbRemoteUnblockSelected;
        /// <summary>
        /// Also an instance field, so OldAppDeleted is tracked per object while the other change
        /// flags are shared.
        /// </summary>
        private bool _oldAppDeleted;
        private static bool _isScaleInstallerCheckToSign;
        private static bool _installSbaAsPartOfThePacakge;
        private static string _sbaSelectedInstallationFile;
        private static string _destPath;
        private static bool _swMonitorCertificateRequired;

        private static bool _customAppsChanged;
        private static bool _createCabFile;

        private static bool _customAppDeleted;
        private static bool _localizationRequireCert;

        private static bool _healthCenterChanged;
        private static bool _healthCenterTaskDeleted;

        private static string _resellerId;
        private static bool _IsCompanyWebsiteNotEmpty;
        private static bool _IsSupportPhoneNumberContainsURL;
        /// <summary>
        /// Stays null until SmallFontSize is first read or set, then holds the chosen size.
        /// </summary>
        private static int? _smallFontSize;
        #endregion Fields
        #region Constructor
        public ConfigurationWizardViewModelBase()
            : base(false)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The value is static, but the change notification is raised only on the instance whose
        /// setter ran.
        /// </summary>
        public Internal.Product CurrentProduct
        {
            get { return _currentProduct; }
            set { 
                _currentProduct = value;
                NotifyPropertyChanged("CurrentProduct");
            }
        }

        public string ProductTitle
        {
            get
            {
                // Sba and SbaUpdate map to the same title resource. Any other enum value gets the
                // unknown-edition title.
                switch (CurrentProduct)
                {
                    case Internal.Product.Oem:
                        return Intel.SBA.UI.ConfigurationWizard.Properties.Resources_Wizard.ConfigurationWizardViewModelBase_ProductTitle_OEM_Wizard;
                    case Internal.Product.Sba:
                        return Intel.SBA.UI.ConfigurationWizard.Properties.Resources_Wizard.ConfigurationWizardViewModelBase_ProductTitle_;
                    case Internal.Product.SbaUpdate:
                        return Intel.SBA.UI.ConfigurationWizard.Properties.Resources_Wizard.ConfigurationWizardViewModelBase_ProductTitle_;
                    default:
                        return Intel.SBA.UI.ConfigurationWizard.Properties.Resources_Wizard.ConfigurationWizardViewModelBase_ProductTitle_UNKNOWN_PRODUCT_EDITION;
                }
            }
        }

        public bool IsIntelSbaInstalled
        {
            get { return _isIntelSbaInstalled; }

            set
            {
                _isIntelSbaInstalled = value;
                NotifyPropertyChanged("IsIntelSbaInstalled");
            }
        }

        /// <summary>
        /// Loading the settings also fills OriginalProductName and OriginalDesktopIconString, so
        /// those two hold values only after this getter has been read once.
        /// </summary>
        public static UiSettingsData UiSettingsData
        {
            get
            {
                if (_uiSettingsData == null)
                {
                    XmlFile<UiSettingsData>.LoadDefault = true;
                    // The failure flag is not read; a null result is what drives the fallbacks
                    // below.
                    bool failure;
                    _uiSettingsData = UiSettingsData.Load(out failure);
                    // A null load, or a product name that is blank after trimming, records
                    // IntelRSmallBusinessAdvantage as the original name.
                    if (_uiSettingsData != null && !StringUtils.IsTrimmedStringNullOrEmpty(_uiSettingsData.ProductName))
                    {
                        OriginalProductName = _uiSettingsData.ProductName;
                    }
                    else
                    {
                        OriginalProductName = IntelRSmallBusinessAdvantage;
                    }

                    if (_uiSettingsData != null && !StringUtils.IsTrimmedStringNullOrEmpty(_uiSettingsData.DesktopIconOriginalString))
                    {
                        OriginalDesktopIconString = _uiSettingsData.DesktopIconOriginalString;
                    }
                    else
                    {
                        OriginalDesktopIconString = "";
                    }
                    // The empty instance is created only after the original values are recorded,
                    // so the getter never returns null.
                    if (_uiSettingsData == null)
                    {
                        _uiSettingsData = new UiSettingsData();
                    }
                }
                return _uiSettingsData;
            }
        }

        /// <summary>
        /// Loaded once and cached. A null result is not replaced, so the next read calls Load
        /// again.
        /// </summary>
        protected ResellerUiSettingsData ResellerUiSettingsData
        {
            get
            {
                if (_resellerUiSettingsData == null)
                {
                    XmlFile<ResellerUiSettingsData>.LoadDefault = true;
                    _resellerUiSettingsData = ResellerUiSettingsData.Load();
                }
                return _resellerUiSettingsData;
            }
        }

        /// <summary>
        /// protected internal lets other classes in this assembly read the name recorded by the
        /// UiSettingsData getter.
        /// </summary>
        protected internal static string OriginalProductName
        {
            get { return _originalProductName; }
            set { _originalProductName = value; }
        }

        protected static string OriginalDesktopIconString
        {
            get { return _originalDesktopIconString; }
            set { _originalDesktopIconString = value; }
        }

        protected UiApplicationsData UiCustomApplicationsData
        {
            get
            {
                if (_uiCustomApplicationsData == null)
                {
                    // Seconds since 2000-01-01 UTC, formatted with the invariant culture so the
                    // decimal point is always '.'. For example, 789012345.678 seconds gives a file
                    // name ending in "789012345.678.xml".
                    var uniqueTime = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds.ToString(CultureInfo.InvariantCulture);

                    // The time-stamped name normally points at a file that does not exist yet.
                    // What Load returns in that case is decided by UiApplicationsData.Load.
                    _uiCustomApplicationsData =
                        UiApplicationsData.Load(GlobalApplicationInfo.ApplicationDataPath +LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiApplications) +uniqueTime+ ".xml",
                                                 XmlFileSecurity.ProductionMode);
                }
                return _uiCustomApplicationsData;
            }
        }

        /// <summary>
        /// The CW.xml list is loaded first without signature checks. The product file is then
        /// loaded in ProductionMode, and if it holds any applications they replace the CW.xml
        /// entries.
        /// </summary>
        public static UiApplicationsData UiIntelApplicationsData
        {
            get
            {
                if (_uiIntelDefaultApplicationsData == null) 
                {
                    _uiIntelDefaultApplicationsData = UiApplicationsData.Load(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiApplications) + LocalizedMessages.GetMessage(NonLocalizedMessagesId.Product) + "CW.xml", 
                        XmlFileSecurity.None);
                    // The load is passed as a lambda, so LoadOrConfirmUnsigned decides when, and
                    // whether, the signed product file is read.
                    UiApplicationsData validateModelApps = CertifiedXml.LoadOrConfirmUnsigned(() => UiApplicationsData.Load(GlobalApplicationInfo.ApplicationDataPath 
                        + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiApplications) + LocalizedMessages.GetMessage(NonLocalizedMessagesId.Product) + ".xml", XmlFileSecurity.ProductionMode));
                    // If the validated file is missing or empty, the CW.xml applications are kept
                    // as they are.
                    if( validateModelApps != null && validateModelApps.Applications != null && validateModelApps.Applications.Count > 0)
                    {
                        // Clear followed by AddRange keeps the same list object, so holders of the
                        // Applications list see the new entries.
                        _uiIntelDefaultApplicationsData.Applications.Clear();
                        _uiIntelDefaultApplicationsData.Applications.AddRange(validateModelApps.Applications);
                    }
                }

                return _uiIntelDefaultApplicationsData;
            }
        }

        protected UiAllApplicationsData UiAllApplicationsData
        {
            get
            {
                // The flag is set on every read, even when the cached value is returned.
                UiAllApplicationsData.LoadDefaultFile = true;
                return _uiAllApplicationsData ?? (_uiAllApplicationsData = UiAllApplicationsData.LoadOrder());
            }
        }


        /// <summary>
        /// Merges Intel entries and then non-Intel entries into a fresh container. A null load adds
        /// nothing, and duplicates are not removed, so the container is never null but may be
        /// empty.
        /// </summary>
        protected SoftwareMonitorXmlData AlreadyExistSoftwareMonitorData
        {
            get
            {
                if (_alreadyExistSoftwareMonitorData == null)
                {
                    _alreadyExistSoftwareMonitorData = new SoftwareMonitorXmlData();
                    var tempObject = IntelSoftwareMonitorData.Load();
                    if (tempObject != null)
                    {
                        _alreadyExistSoftwareMonitorData.SoftwareData.AddRange(tempObject.SoftwareData);
                    }
                    tempObject = NonIntelSoftwareMonitorData.Load();
                    if (tempObject != null)
                    {
                        _alreadyExistSoftwareMonitorData.SoftwareData.AddRange(tempObject.SoftwareData);
                    }
                }
                return _alreadyExistSoftwareMonitorData;
            }
        }

        /// <summary>
        /// Same pattern as AlreadyExistSoftwareMonitorData, but with the non-Intel entries only.
        /// </summary>
        public SoftwareMonitorXmlData NonIntelSoftwareMonitor
        {
            get
            {
                if (_nonIntelSoftwareMonitor == null)
                {
                    _nonIntelSoftwareMonitor = new SoftwareMonitorXmlData();
                    var tempObject = NonIntelSoftwareMonitorData.Load();
                    if (tempObject != null)
                    {
                        _nonIntelSoftwareMonitor.SoftwareData.AddRange(tempObject.SoftwareData);
                    }
                }
                return _nonIntelSoftwareMonitor;
            }
        }

        protected SoftwareMonitorXmlData NewSoftwareMonitorData
        {
            get
            {
                if (_newSoftwareMonitorData == null)
                {
                    // Uses the same seconds-since-2000 file naming as UiCustomApplicationsData.
                    var time = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds.ToString(CultureInfo.InvariantCulture);
                    _newSoftwareMonitorData =
                        XmlFile<SoftwareMonitorXmlData>.Load(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.SoftwareMonitorData)  + time + ".xml",
                                                 XmlFileSecurity.ProductionMode);
                }
                return _newSoftwareMonitorData;
            }
        }

        public static bool ImportSettingsFromOldSetup { get; set; }
        public static string ImportedFilesLocation { get; set; }
        /// <summary>
        /// Matches the ExtractedFiles folder that ExtractSetupToTempFolder unpacks into. If
        /// ImportedFilesLocation is null, the concatenation yields just the separator followed by
        /// "ExtractedFiles".
        /// </summary>
        public static string ExtractedFolderPath { get { return ImportedFilesLocation + Path.DirectorySeparatorChar + "ExtractedFiles"; } }
        public static bool SwMonitorAppWasDeleted { get; set; }
        protected SoftwareMonitorOrderAndDefaultData SoftwareMonitorOrderAndDefaultData
        {
            get
            {
                // Loaded on first read and cached; a null result is retried on the next read.
                return _softwareMonitorOrderAndDefaultData ?? (_softwareMonitorOrderAndDefaultData = SoftwareMonitorOrderAndDefaultData.Load());
            }
        }

        /// <summary>
        /// Copies the Intel tasks into a new container, so the container is not null even when the
        /// load fails.
        /// </summary>
        public PCHealthCenterCommon.HealthCenterUiData IntelHealthCenterTasksUiData
        {
            get
            {
                if (_intelHealthCenterTasksUiData == null)
                {
                    _intelHealthCenterTasksUiData = new PCHealthCenterCommon.HealthCenterUiData();
                    var tempObject = PCHealthCenterCommon.IntelHealthCenterUiData.Load();
                    if (tempObject != null)
                    {
                        _intelHealthCenterTasksUiData.HealthCenterTasks.AddRange(tempObject.HealthCenterTasks);
                    }
                }
                return _intelHealthCenterTasksUiData;
            }
        }
        public static PCHealthCenterCommon.HealthCenterUiData NonIntelHealthCenterTasksUiData
        {
            get
            {
                if (_nonIntelHealthCenterTasksUiData == null)
                {
                    _nonIntelHealthCenterTasksUiData = new PCHealthCenterCommon.HealthCenterUiData();
                    var tempObject = PCHealthCenterCommon.NonIntelHealthCenterUiData.Load();
                    if (tempObject != null)
                    {
                        _nonIntelHealthCenterTasksUiData.HealthCenterTasks.AddRange(tempObject.HealthCenterTasks);
                    }
                }
                return _nonIntelHealthCenterTasksUiData;
            }
        }

        /// <summary>
        /// Intel tasks come first, then non-Intel tasks. Each load is independent, and a null
        /// result contributes nothing.
        /// </summary>
        protected PCHealthCenterCommon.HealthCenterUiData AlreadyExistHealthCenterUiData
        {
            get
            {
                if (_alreadyExistHealthCenterUiData == null)
                {
                    _alreadyExistHealthCenterUiData = new PCHealthCenterCommon.HealthCenterUiData();
                    var tempObject = PCHealthCenterCommon.IntelHealthCenterUiData.Load();
                    if (tempObject != null)
                    {
                        _alreadyExistHealthCenterUiData.HealthCenterTasks.AddRange(tempObject.HealthCenterTasks);
                    }
                    tempObject = PCHealthCenterCommon.NonIntelHealthCenterUiData.Load();
                    if (tempObject != null)
                    {
                        _alreadyExistHealthCenterUiData.HealthCenterTasks.AddRange(tempObject.HealthCenterTasks);
                    }
                }
                return _alreadyExistHealthCenterUiData;
            }
        }
        protected PCHealthCenterCommon.HealthCenterUiData NewHealthCenterUiData
        {
            get
            {
                if (_newHealthCenterUiData == null)
                {
                    // Uses the same time-stamped naming as NewSoftwareMonitorData, with the
                    // HealthCenterData prefix.
                    var time = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds.ToString(CultureInfo.InvariantCulture);
                    _newHealthCenterUiData =
                        XmlFile<PCHealthCenterCommon.HealthCenterUiData>.Load(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.HealthCenterData)  + time + ".xml",
                                                 XmlFileSecurity.ProductionMode);
                }
                return _newHealthCenterUiData;
            }
        }

        protected PCHealthCenterCommon.HealthCenterOrderAndDefaultData HealthCenterOrderAndDefaultData
        {
            get
            {
                return _healthCenterOrderAndDefaultData ?? (_healthCenterOrderAndDefaultData = PCHealthCenterCommon.HealthCenterOrderAndDefaultData.Load());
            }
        }

        /// <summary>
        /// The properties from here through IsSupportPhoneNumberContainsURL are plain accessors
        /// over static fields, except OldAppDeleted. A flag set on one wizard page therefore stays
        /// set for all the others until some code resets it.
        /// </summary>
        protected ApplicationModelBase BackupReplacmentApp
        {
            get { return _backupReplacmentApp; }
            set { _backupReplacmentApp = value; }
        }

        public bool BackupReplacmentAppChanged
        {
            get { return _backupReplacmentAppChanged; }
            set { _backupReplacmentAppChanged = value; }
        }

        protected BitmapImage OemLogo
        {
            get { return _oemLogo; }
            set { _oemLogo = value; }
        }

        protected BitmapImage ResellerLogo
        {
            get { return _resellerLogo; }
            set { _resellerLogo = value; }
        }

        protected bool IsIntelAppsChanged
        {
            get { return _isIntelAppsChanged; }
            set { _isIntelAppsChanged = value; }
        }

        protected bool UsbRemoteUnblockSelected
        {
            get { return _usbRemoteUnblockSelected; }
            set { _usbRemoteUnblockSelected = value; }
        }

        public bool OldAppDeleted
        {
            get { return _oldAppDeleted; }
            set { _oldAppDeleted = value; }
        }

        public static bool IsScaleInstallerCheckToSign
        { 
            get { return _isScaleInstallerCheckToSign; } 
            set { _isScaleInstallerCheckToSign = value; } 
        }

        public static bool InstallSbaAsPartOfThePacakge
        {
            get { return _installSbaAsPartOfThePacakge; }
            set { _installSbaAsPartOfThePacakge = value; }
        }

        public static string SbaSelectedInstallationFile
        {
            get { return _sbaSelectedInstallationFile; }
            set { _sbaSelectedInstallationFile = value; }
        }

        /// <summary>
        /// Holds the wizard's destination path. It is separate from the local destPath that
        /// ExtractSetupToTempFolder uses.
        /// </summary>
        public static string DestPath
        {
            get { return _destPath; }
            set { _destPath = value; }
        }

        public bool SwMonitorCertificateRequired
        {
            get { return _swMonitorCertificateRequired;  }
            set { _swMonitorCertificateRequired = value; }
        }

        public bool CustomAppsChanged
        {
            get { return _customAppsChanged; }
            set { _customAppsChanged = value; }
        }
        public static bool CreateCabFile
        {
            get { return _createCabFile; }
            set { _createCabFile = value; }
        }

        public bool CustomAppDeleted
        {
            get { return _customAppDeleted; }
            set { _customAppDeleted = value; }
        }

        public bool LocalizationRequireCert
        {
            get { return _localizationRequireCert; }
            set { _localizationRequireCert = value; }
        }

        public bool HealthCenterChanged
        {
            get { return _healthCenterChanged; }
            set { _healthCenterChanged = value; }
        }
        public bool HealthCenterTaskDeleted
        {
            get { return _healthCenterTaskDeleted; }
            set { _healthCenterTaskDeleted = value; }
        }

        public string ResellerId
        {
            get { return _resellerId; }
            set { _resellerId = value; }
        }

        public bool IsCompanyWebsiteNotEmpty
        {
            get { return _IsCompanyWebsiteNotEmpty; }
            set { _IsCompanyWebsiteNotEmpty = value; }
        }

        public static bool IsSupportPhoneNumberContainsURL
        {
            get { return _IsSupportPhoneNumberContainsURL; }
            set { _IsSupportPhoneNumberContainsURL = value; }
        }

        /// <summary>
        /// Chosen once from the parent culture's name, and a value assigned through the setter is
        /// never recomputed. For zh-CN the parent is "zh-Hans", which starts with "zh", giving 12.
        /// For en-US the parent is "en", giving 10, and the invariant culture, with an empty name,
        /// also gives 10.
        /// </summary>
        public int SmallFontSize
        {
            get
            {
                if (_smallFontSize.HasValue)
                    return _smallFontSize.Value;

                _smallFontSize = CultureInfo.CurrentCulture.Parent.Name.StartsWith("zh", StringComparison.InvariantCultureIgnoreCase) ? 12 : 10;
                return _smallFontSize.Value;
            }
            set
            {
                _smallFontSize = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Picks an unpack source by file extension. For an .exe it uses the cab extracted by
        /// PackageUnpacker, or a sibling .cab file. For a .cab it uses the file itself. On success
        /// it records the import location and redirects ApplicationDataPath into the extracted
        /// Theme folder.
        /// </summary>
        private static bool ExtractSetupToTempFolder(string setupFilePath)
        {
            string destPath;
            CabInfo cabInfo;
            if (IsExeutableSetupPackage(setupFilePath))
            {
                destPath = PackageUnpacker.ExtractCabFromExe(setupFilePath);
                // An empty string from ExtractCabFromExe is the signal to look for a .cab with the
                // same base name. For example, C:\pkg\setup.exe leads to C:\pkg\setup.cab.
                if (destPath == string.Empty)
                {
                    var cabfilename =
                        Path.ChangeExtension(setupFilePath, ".cab");
                    if (!File.Exists(cabfilename))
                    {
                        // With no sibling cab, the method returns false and leaves the import
                        // state unchanged.
                        return false;
                    }
                    // Path.GetTempPath ends with a separator, so appending a new GUID gives a
                    // fresh folder directly under the temp directory.
                    destPath = Path.GetTempPath() + Guid.NewGuid();
                    cabInfo = new CabInfo(cabfilename);
                }
                else
                {
                    // The folder returned by ExtractCabFromExe is expected to contain setup.cab,
                    // and it also becomes the import location.
                    cabInfo = new CabInfo(Path.Combine(destPath, "setup.cab"));
                }
            }
            else if(IsCabPackage(setupFilePath))
            {
                destPath = Path.GetTempPath() + Guid.NewGuid();
                cabInfo = new CabInfo(setupFilePath);
            }
            else
            {
                return false;
            }

            // If Unpack throws, the exception propagates before the assignments below, so the
            // import flags and data path keep their old values.
            cabInfo.Unpack(Path.Combine(destPath, "ExtractedFiles"));
            ImportedFilesLocation = destPath;
            ImportSettingsFromOldSetup = true;

            // The trailing backslash is needed because the data property getters append file names
            // directly to ApplicationDataPath without a separator.
            GlobalApplicationInfo.ApplicationDataPath = Path.Combine(Path.Combine(destPath, "ExtractedFiles"), "Theme\\");
            
            return true;
        }

        /// <summary>
        /// The comparison ignores case, so "SETUP.EXE" also matches. A path with no extension gives
        /// an empty string and so returns false.
        /// </summary>
        private static bool IsExeutableSetupPackage(string setupFilePath)
        {
            string setupFileExtension = Path.GetExtension(setupFilePath);
            return setupFileExtension != null && setupFileExtension.Equals(".exe", StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsCabPackage(string setupFilePath)
        {
            string setupFileExtension = Path.GetExtension(setupFilePath);
            return setupFileExtension != null && setupFileExtension.Equals(".cab", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Entry point for command-line import. It needs at least two arguments, and with a single
        /// argument nothing is imported, even if that argument is a valid path.
        /// </summary>
        public static bool ExtractSetupToTempFolder(StartupEventArgs e)
        {
            if(e.Args.Length > 1)
            {
                // The path is taken from the argument after "/import". If "/import" is absent,
                // IndexOf returns -1 and this reads Args[0]. If "/import" is the last argument,
                // there is no path and false is returned.
                var setupFilePath = e.Args.Skip(e.Args.ToList().IndexOf("/import") + 1).FirstOrDefault();
                // File.Exists returns false for a null or missing path, so that case falls through
                // to return false without throwing.
                if (File.Exists(setupFilePath))
                {
                    return ExtractSetupToTempFolder(setupFilePath);
                }
            }
            
            return false;
        }

        #endregion
    }
}
