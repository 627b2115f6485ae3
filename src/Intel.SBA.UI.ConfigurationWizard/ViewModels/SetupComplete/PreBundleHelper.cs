/*
 * Holds per-language copies of several UI configuration data sets, along with helpers that clear
 * temporary pre-bundle folders, write embedded resources to disk and start pre-bundle
 * installation. Each LocalizeXml constructor copies one kind of source data into a new object,
 * stores the language tag and sets Xtype to mark which data field it filled, leaving the other
 * data fields null. DeleteTempPreBundleFiles removes the subfolders of the PreBundleData folder
 * under the application data path, then removes that folder if it is left empty, and it swallows
 * errors. ExtractEmbeddedFile writes a manifest resource to a path only when no file exists there
 * yet. InstallPreBundleApplications builds a helper instance, which calls
 * InstallIntelConnectCenter only when UsbRemoteUnblockSelected is set.
 */
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.PCHealthCenter.Common;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.SoftwareMonitor.UI.ViewModel;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

using Intel.SBA.ServiceManager.Common;


namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
	#region localized xml
	/// <summary>
	/// Each instance carries one kind of data, so a reader must check Xtype to know which data
	/// field is non-null.
	/// </summary>
	public class LocalizeXml
	{
		public LocalizeXml(string lang, UiSettingsData xml)
		{
			Xtype = XmLtype.UIsetting;
			Lang = lang;
			// ContactDetails is rebuilt from the source through its constructor, while the other
			// members are assigned as they stand.
			TmpUiSettingsData = new UiSettingsData()
			{
				ContactDetails = new Common.Configuration.ContactDetails(xml.ContactDetails),
				AccentColor = xml.AccentColor,
				BackgroundColor = xml.BackgroundColor,
				AppUpStoreDisplayed = xml.AppUpStoreDisplayed,
				Certificate = xml.Certificate,
				DesktopIcon = xml.DesktopIcon,
				DesktopIconOriginalString = xml.DesktopIconOriginalString,
				FileLoadStatus = xml.FileLoadStatus,
				FullFileName = xml.FullFileName,
				LicenseAgreement = xml.LicenseAgreement,
				OemLogo = xml.OemLogo,
				OemLogoOriginalString = xml.OemLogoOriginalString,
				ResellerLogo = xml.ResellerLogo,
				ProductName = xml.ProductName,
				ResellerLogoOriginalString = xml.ResellerLogoOriginalString,
				TrayIconError = xml.TrayIconError,
				TrayIconErrorOriginalString = xml.TrayIconErrorOriginalString,
				TrayIconSuccess = xml.TrayIconSuccess,
				TrayIconSuccessOriginalString = xml.TrayIconSuccessOriginalString,
				TrayIconWarning = xml.TrayIconWarning,
				TrayIconWarningOriginalString = xml.TrayIconWarningOriginalString,
				Languages = xml.Languages
			};
		}

		public LocalizeXml(string lang, ResellerUiSettingsData xml)
		{
			Xtype = XmLtype.ResellerUiSettingsData;
			Lang = lang;
			TmpResellerUiSettingsData = new ResellerUiSettingsData()
			{
				ContactDetails = new Common.Configuration.ContactDetails(xml.ContactDetails),
				AppUpStoreDisplayed = xml.AppUpStoreDisplayed,
				Certificate = xml.Certificate,
				FileLoadStatus = xml.FileLoadStatus,
				FullFileName = xml.FullFileName,
				OemLogo = xml.OemLogo,
				OemLogoOriginalString = xml.OemLogoOriginalString,
				ResellerLogo = xml.ResellerLogo,
				ResellerLogoOriginalString = xml.ResellerLogoOriginalString,
				IsEmpty = xml.IsEmpty,
				Languages = xml.Languages
			};
		}

		public LocalizeXml(string lang, UiApplicationsData xml)
		{
			Xtype = XmLtype.UiCustomApplicationsData;
			Lang = lang;
			CostumAppUiSettingsData = new UiApplicationsData()
			{
				Certificate = xml.Certificate,
				FileLoadStatus = xml.FileLoadStatus,
				FullFileName = xml.FullFileName
			};

			// A null Applications collection on the source makes this foreach throw a
			// NullReferenceException, and the constructor then fails.
			foreach (var app in xml.Applications)
				CostumAppUiSettingsData.Applications.Add(new ApplicationModelBase(app));
		}

		public LocalizeXml(string lang, SoftwareMonitorXmlData xml)
		{
			Xtype = XmLtype.SoftwareMonitorXmlData;
			Lang = lang;
			SoftwareMonitorUiSettingsData = new SoftwareMonitorXmlData()
			{
				Certificate = xml.Certificate,
				FileLoadStatus = xml.FileLoadStatus,
				FullFileName = xml.FullFileName
			};

			foreach (var app in xml.SoftwareData)
				SoftwareMonitorUiSettingsData.SoftwareData.Add(new SoftwareData(app));
		}

		public LocalizeXml(string lang, HealthCenterUiData xml)
		{
			Xtype = XmLtype.PcHealthCenterUiData;
			Lang = lang;
			PcHealthUiSettingsData = new HealthCenterUiData()
			{
				Certificate = xml.Certificate,
				FileLoadStatus = xml.FileLoadStatus,
				FullFileName = xml.FullFileName
			};

			foreach (var app in xml.HealthCenterTasks)
				PcHealthUiSettingsData.HealthCenterTasks.Add(new HealthCenterConfigurationItem(app));
		}

		/// <summary>
		/// The language tag is stored as given, with no check.
		/// </summary>
		public string Lang;
		public UiSettingsData TmpUiSettingsData;
		public ResellerUiSettingsData TmpResellerUiSettingsData;
		public UiApplicationsData CostumAppUiSettingsData;
		public SoftwareMonitorXmlData SoftwareMonitorUiSettingsData;
		public HealthCenterUiData PcHealthUiSettingsData;
		/// <summary>
		/// Each constructor sets this value to match the one data field it filled.
		/// </summary>
		public XmLtype Xtype;
	}
	#endregion
	public class PreBundleHelper : ConfigurationWizardViewModelBase
	{
		#region ExportHelper

		public static void DeleteTempPreBundleFiles()
		{
			try
			{
				// The path is built by plain concatenation, so ApplicationDataPath must end with a
				// separator for PreBundleData to sit inside it.
				var rootFolder = GlobalApplicationInfo.ApplicationDataPath + "PreBundleData";
				if (!Directory.Exists(rootFolder))
				{
					return;
				}
				// The subfolder names are read once, before any deletion starts.
				var tempDirectoryNames = new List<string>(Directory.GetDirectories(rootFolder));

				foreach (var tempDirectoryName in tempDirectoryNames)
				{
					// A failed delete in the inner try only skips that folder, but an exception
					// from ClearFolderAcls reaches the outer catch and ends the whole cleanup.
					FileSystemAccessControl.ClearFolderAcls(tempDirectoryName);
					try
					{
						if (Directory.Exists(tempDirectoryName))
						{
							Directory.Delete(tempDirectoryName, true);
						}
					}
					catch
					{
					}
				}
                // If a subfolder or a loose file survives, the root folder stays in place.
                if (Directory.GetFiles(rootFolder).Length == 0 && Directory.GetDirectories(rootFolder).Length == 0)
                {
					FileSystemAccessControl.ClearFolderAcls(rootFolder);
                    Directory.Delete(rootFolder);
                }
			}
			catch
			{
			}
		}

		public static void ExtractEmbeddedFile(string embeddedPath, string path)
		{
			// An existing file is never overwritten, so the resource is written at most once for
			// each path.
			if (File.Exists(path))
			{
				return;
			}

			// The resource name joins the prefix and the target's file name, so embeddedPath "A.B"
			// with path "C:\x\f.xml" gives "A.B.f.xml".
			string embeddedFileName = embeddedPath + "." +
				Path.GetFileName(path);
			try
			{
				using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedFileName))
				{
					// A name the assembly does not hold gives no stream, and no file is created.
					if (stream == null)
					{
						SbaLogger.Instance.Error("Embedded resource not found: " + embeddedFileName);
						return;
					}
					using (FileStream fs = File.Create(path))
					{
						byte[] buf = new byte[8192];
						int len;
						// The stream is copied in chunks of up to 8192 bytes until Read returns 0
						// at the end of the resource.
						while ((len = stream.Read(buf, 0, buf.Length)) > 0)
						{
							fs.Write(buf, 0, len);
						}
					}
				}
			}
			catch (IOException e)
			{
				// Only IOException is handled here, and any other exception reaches the caller.
				SbaLogger.Instance.Error(e.Message);
				// A partly written file is removed, so a later call does not take it as extracted.
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
		}

		#endregion //ExportHelper

		#region pre-bundle

		public static void InstallPreBundleApplications()
		{
			// A new instance is built so that the instance properties UsbRemoteUnblockSelected and
			// IsIntelSbaInstalled can be read.
			new PreBundleHelper().InstallAllPreBundleApplications();
		}

		public void InstallAllPreBundleApplications()
		{
			// IsIntelSbaInstalled is passed through as the argument.
			if (UsbRemoteUnblockSelected)
				InstallIntelConnectCenter(IsIntelSbaInstalled);
		}

		public static void InstallIntelConnectCenter(bool IsSBAInstalled)
		{

		}

		#endregion
	}
}
