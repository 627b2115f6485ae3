/*
 * Renames and re-icons the product's desktop shortcut, its Programs and Features entry and its
 * Start menu folder so they show the configured product name and icon. CreateShortcuts is the
 * entry point: it resolves the current name and compares it, and the icon setting, with
 * OriginalProductName and OriginalDesktopIconString. It calls the registry, desktop and Start menu
 * helpers only when something differs or a change is forced. The registry helpers add each value
 * they write to a shared list, which is exported to two .reg files at the end even when a step
 * throws. A static flag lets the work succeed at most once per process, and GetOrigianlDirectory
 * finds the old Start menu folder for both the copy and the cleanup steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI.Properties;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
    internal class ShortcutsManager : ConfigurationWizardViewModelBase
    {
        /// <summary>
        /// Set only after a run finishes without an exception; once it is true, later
        /// CreateShortcuts calls do nothing and return true.
        /// </summary>
        private static bool _createShortcutsExecutedSuccesffuly;
        /// <summary>
        /// Install folder used to build the default icon path; DefaultDesktopIcon rebuilds it if it
        /// is null or empty.
        /// </summary>
        private static string _sbaFolderPath;
        /// <summary>
        /// Records that the WPF Language metadata override has been made, so SetCulture makes it at
        /// most once per process.
        /// </summary>
        private static bool _languageOverridden;

        static ShortcutsManager()
        {
            _sbaFolderPath = ConfigurationWizardsUtils.GetProgramFilesDirectoryThatContainsSba() +
                             "\\Intel\\Intel(R) Small Business Advantage";
        }

        /// <summary>
        /// Returns false only when an exception escapes the update steps; the exception is logged,
        /// not rethrown. forceAllChanges applies the name and icon steps unconditionally. With
        /// useSpecifiedOriginalName it also resets the baseline to the given original name and
        /// icon, or to the default product name with no icon when the given name is blank.
        /// </summary>
        public static bool CreateShortcuts(bool forceAllChanges, bool useSpecifiedOriginalName = true,
            bool loadLocalizedProductName = false, string originalProductName = "",
            string originalDesktopIconString = "")
        {
            if (!_createShortcutsExecutedSuccesffuly)
            {
                // Falls back to the resource product name when the settings name is null or
                // whitespace; a localized settings name found below replaces either one.
                var productName = string.IsNullOrWhiteSpace(UiSettingsData.ProductName)
                    ? Resources_Wizard.ProductName
                    : UiSettingsData.ProductName;
                if (loadLocalizedProductName)
                {
                    // The UI culture is set and default loading is switched off before the
                    // settings are reloaded; a reload that returns null or a blank name leaves
                    // productName unchanged.
                    SetUiCulture();
                    XmlFile<UiSettingsData>.LoadDefault = false;
                    var localizedUiSettingsData = UiSettingsData.Reload(false);
                    if ((localizedUiSettingsData != null) &&
                        !string.IsNullOrWhiteSpace(localizedUiSettingsData.ProductName))
                    {
                        productName = localizedUiSettingsData.ProductName;
                    }
                }
                if (forceAllChanges)
                {
                    if (useSpecifiedOriginalName)
                    {
                        if (string.IsNullOrWhiteSpace(originalProductName))
                        {
                            OriginalProductName = IntelRSmallBusinessAdvantage;
                            OriginalDesktopIconString = "";
                        }
                        else
                        {
                            OriginalProductName = originalProductName;
                            OriginalDesktopIconString = originalDesktopIconString;
                        }
                    }
                }
                // This list is stored in the registry
                List<string> regVals = new List<string>();
                try
                {
                    // Work is needed in any of these cases: the change is forced; one of the
                    // original and configured icon strings is blank and the other is not; both are
                    // set but differ; or the names differ after ToLowerReplaceCopyrights. Example:
                    // a blank original icon and a configured "x.ico" pass on the second test
                    // alone. When nothing differs, only the desktop refresh runs and the .reg
                    // export gets an empty value list.
                    if (forceAllChanges ||
                        (string.IsNullOrWhiteSpace(OriginalDesktopIconString) !=
                         string.IsNullOrWhiteSpace(UiSettingsData.DesktopIconOriginalString))
                        || (!string.IsNullOrWhiteSpace(OriginalDesktopIconString) &&
                            (OriginalDesktopIconString != UiSettingsData.DesktopIconOriginalString))
                        || (OriginalProductName.ToLowerReplaceCopyrights() != productName.ToLowerReplaceCopyrights()))
                    {
                        // ® becomes (R) while the name is built so the suffix is joined to one
                        // spelling; it becomes ® again below.
                        var newProductNameLnkName = WindowsUtils.GetPublicDesktopDirectory() + "\\" +
                                                    productName.Replace("®", "(R)");
                        // Names other than the powered-by message get the powered-by suffix
                        // resource appended. Example: "ABC® Tools" becomes <desktop>\ABC(R) Tools
                        // plus the suffix plus ".lnk", and the Replace below turns every (R),
                        // including any in the suffix, back into ®.
                        if (productName.ToLowerReplaceCopyrights() !=
                            LocalizedMessages.GetMessage(MessagesId.IntelSbaPoweredBy).ToLowerReplaceCopyrights())
                        {
                            newProductNameLnkName = string.Format("{0}{1}", newProductNameLnkName,
                                Resources.SetupCompleteViewModel_Powered_by_Intel_Small_Business + ".lnk");
                        }
                        else
                        {
                            newProductNameLnkName += ".lnk";
                        }
                        newProductNameLnkName = newProductNameLnkName.Replace("(R)", "®");
                        // when the user already uninstalled and the installer doesn't remove below shortcut
                        var outOfTheBoxSbaShortcut = WindowsUtils.GetPublicDesktopDirectory() + "\\" +
                                                     IntelRSmallBusinessAdvantage.Replace("®", "(R)");
                        outOfTheBoxSbaShortcut += ".lnk";

                        // The name steps run only when the change is forced or the name changed,
                        // and the icon steps below only when it is forced or the icon changed. The
                        // name runs first, so the icon is applied to the shortcut at its new path,
                        // and regVals lists the name values before the icon.
                        if (forceAllChanges ||
                            (OriginalProductName.ToLowerReplaceCopyrights() != productName.ToLowerReplaceCopyrights()))
                        {
                            ChangeProductNameInProgramAndFeatures(productName, regVals);
                            ChangeProductNameInDesktop(newProductNameLnkName, outOfTheBoxSbaShortcut);
                        }
                        if (forceAllChanges ||
                            (string.IsNullOrWhiteSpace(OriginalDesktopIconString) !=
                             string.IsNullOrWhiteSpace(UiSettingsData.DesktopIconOriginalString))
                            || (!string.IsNullOrWhiteSpace(OriginalDesktopIconString) &&
                                (OriginalDesktopIconString != UiSettingsData.DesktopIconOriginalString)))
                        {
                            ChangeProductIconInProgramAndFeatures(regVals);
                            ChangeProductIconInDesktop(newProductNameLnkName, outOfTheBoxSbaShortcut);
                        }
                        // The Start menu copy uses the desktop shortcut produced above as its
                        // source, so it has to come after the rename.
                        CopyDekstopShortcutToStartMenu(productName, newProductNameLnkName);
                    }
                    WindowsUtils.RefreshDesktop();
                    // Set only here, so a run that throws leaves the flag false and a later call
                    // tries again.
                    _createShortcutsExecutedSuccesffuly = true;
                }
                catch (Exception ex)
                {
                    // The exception is swallowed after logging; the finally block still exports
                    // whatever values were collected before the failure.
                    SbaLogger.Instance.Error(ex);
                    return false;
                }
                finally
                {
                    // Both files get the same collected values; they differ only in file name and
                    // in the last argument passed to CreateRegFile.
                    RegistryInterface.CreateRegFile(regVals,
                        GlobalApplicationInfo.ApplicationDataPath + "ProgramFeatures.reg", false);
                    RegistryInterface.CreateRegFile(regVals,
                        GlobalApplicationInfo.ApplicationDataPath + "ProgramFeatures64.reg", true);
                }
            }
            return true;
        }

        /// <summary>
        /// Passes the configured icon string, the default setup.exe icon path and the out-of-box
        /// shortcut path on to WindowsUtils.ChangeIconInDesktop.
        /// </summary>
        private static void ChangeProductIconInDesktop(string newLnkFullPathName, string outOfTheBoxSbaShortcut)
        {
            WindowsUtils.ChangeIconInDesktop(newLnkFullPathName, UiSettingsData.DesktopIconOriginalString,
                DefaultDesktopIcon, outOfTheBoxSbaShortcut);
        }

        /// <summary>
        /// Writes the same name to both DisplayName and DisplayName_Localized in the uninstall
        /// registry, then records each one as a "name"="value" line for the .reg export.
        /// </summary>
        internal static void ChangeProductNameInProgramAndFeatures(string newProductName, List<string> regVals)
        {
            RegistryInterface.ChangeUninstallRegistry("DisplayName", newProductName);
            RegistryInterface.ChangeUninstallRegistry("DisplayName_Localized", newProductName);
            regVals.Add("\"DisplayName\"=\"" + newProductName + "\"");
            regVals.Add("\"DisplayName_Localized\"=\"" + newProductName + "\"");
        }

        /// <summary>
        /// Uses the current UI culture if SupportedLanguages contains it (case-insensitive), or
        /// en-US if not; if applying it throws, it logs and applies en-US instead. Example: "fr-CA"
        /// missing from the list is logged and en-US is used.
        /// </summary>
        private static void SetUiCulture()
        {
            // Set ui language and string formats
            var cultureStr = CultureInfo.CurrentUICulture.Name;
            var isSupportedLanguage =
                LocalizationHelper.SupportedLanguages.Any(
                    lang => lang.Equals(cultureStr, StringComparison.InvariantCultureIgnoreCase));

            if (!isSupportedLanguage)
            {
                SbaLogger.Instance.Error(string.Format(SupportInfo.SetCultureFails, cultureStr));
                cultureStr = "en-US";
            }
            try
            {
                SetCulture(cultureStr, cultureStr);
            }
            catch (Exception)
            {
                SbaLogger.Instance.Error(string.Format(SupportInfo.SetCultureFails, cultureStr));
                SetCulture("en-US", "en-US");
            }
        }

        /// <summary>
        /// Sets the culture of both resource classes and the current thread's UI culture from
        /// cultureUIStr; cultureStr only feeds the WPF Language default. new CultureInfo throws for
        /// an unknown name, and SetUiCulture catches that.
        /// </summary>
        private static void SetCulture(string cultureUIStr, string cultureStr)
        {
            Resources.Culture = new CultureInfo(cultureUIStr);
            // OverrideMetadata throws if it has already been called for this type, so a retry keeps
            // the language of the first call.
            if (!_languageOverridden)
            {
                FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof (FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(cultureStr)));
                _languageOverridden = true;
            }
            LocalizedMessages.Culture = new CultureInfo(cultureUIStr);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureUIStr);
        }

        internal static void ChangeProductIconInProgramAndFeatures(List<string> regVals)
        {
            // Only a configured icon is recorded in regVals; the default icon is written to the
            // registry but never exported. A blank icon string counts as none, as elsewhere.
            if (!string.IsNullOrWhiteSpace(UiSettingsData.DesktopIconOriginalString))
            {
                RegistryInterface.ChangeUninstallRegistry("DisplayIcon", UiSettingsData.DesktopIconOriginalString);
                regVals.Add("\"DisplayIcon\"=\"" + UiSettingsData.DesktopIconOriginalString + "\"");
            }
            else
            {
                RegistryInterface.ChangeUninstallRegistry("DisplayIcon", DefaultDesktopIcon);
            }
        }

        /// <summary>
        /// Path of uninstall\setup.exe under the install folder, used as the default icon for
        /// Programs and Features and the desktop. Any exception while the folder is resolved is
        /// logged and an empty string is returned.
        /// </summary>
        private static string DefaultDesktopIcon
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(_sbaFolderPath))
                    {
                        // this might happen because if Locked GPO
                        _sbaFolderPath = ConfigurationWizardsUtils.GetProgramFilesDirectoryThatContainsSba() +
                                         "\\Intel\\Intel(R) Small Business Advantage";
                    }
                    return Path.Combine(_sbaFolderPath, @"uninstall\setup.exe");
                }
                catch (Exception e)
                {
                    SbaLogger.Instance.Error(e);
                    return "";
                }
            }
        }

        // this function renames the desktop shortcut
        // from "Intel(R) Small Business Advantage" to the OEM name
        internal static void ChangeProductNameInDesktop(string newLnkFullPathName, string outOfTheBoxSbaShortcut)
        {
            // Builds the path of the shortcut to rename from OriginalProductName. A custom
            // original name carries the powered-by suffix. The default name is tried as is and
            // then as Resources_Wizard.ProductName with (R) turned into ®.
            var oldProductNameLnkFileName = WindowsUtils.GetPublicDesktopDirectory() + "\\" + OriginalProductName;
            if (OriginalProductName.ToLowerReplaceCopyrights() !=
                IntelRSmallBusinessAdvantage.ToLowerReplaceCopyrights())
            {
                oldProductNameLnkFileName += Resources.SetupCompleteViewModel_Powered_by_Intel_Small_Business + ".lnk";
            }
            else
            {
                oldProductNameLnkFileName += ".lnk";
                if (!File.Exists(oldProductNameLnkFileName))
                {
                    oldProductNameLnkFileName = WindowsUtils.GetPublicDesktopDirectory() + "\\" +
                                                Resources_Wizard.ProductName.Replace("(R)", "®") + ".lnk";
                }
            }
            // OriginalLocalizedProductName might contain "®" value, so we need to convert it into "(R)" value
            if (!OriginalProductName.Equals(IntelRSmallBusinessAdvantage, StringComparison.InvariantCultureIgnoreCase))
            {
                oldProductNameLnkFileName = oldProductNameLnkFileName.Replace("(R)", "®");
            }
            // handles the case that the previous oem name shortcut still exists
            if (File.Exists(newLnkFullPathName) && (oldProductNameLnkFileName != newLnkFullPathName))
            {
                // File.Move below fails if its target exists, so a stale shortcut at the new path
                // is removed first, unless it is the very file being renamed.
                File.Delete(newLnkFullPathName);
            }
            // With no old shortcut, or with the same old and new path, nothing is moved and only
            // the out-of-box shortcut is cleaned up.
            if (!File.Exists(oldProductNameLnkFileName) || (oldProductNameLnkFileName == newLnkFullPathName))
            {
                DeleteOutOfTheBoxSBAShortcut(newLnkFullPathName, outOfTheBoxSbaShortcut);
                return;
            }
            File.Move(oldProductNameLnkFileName, newLnkFullPathName);
            DeleteOutOfTheBoxSBAShortcut(newLnkFullPathName, outOfTheBoxSbaShortcut);
        }

        /// <summary>
        /// Removes the default-named desktop shortcut, but not when it has the same path as the
        /// current shortcut; the paths are compared as exact strings.
        /// </summary>
        internal static void DeleteOutOfTheBoxSBAShortcut(string newLnkFullPathName, string outOfTheBoxSbaShortcut)
        {
            if ((newLnkFullPathName != outOfTheBoxSbaShortcut) && File.Exists(outOfTheBoxSbaShortcut))
            {
                File.Delete(outOfTheBoxSbaShortcut);
            }
        }

        //following the last stage in OpenService, copy over lnk file from desktop shortcut to startmenu folder
        internal static void CopyDekstopShortcutToStartMenu(string newProductName, string newLnkFullPathName)
        {
            // Folder paths below are joined to startDirectoryName by plain concatenation, so that
            // string has to end in a path separator. If no earlier Start menu folder is found, the
            // method does nothing.
            var startDirectoryName = WindowsUtils.GetPublicStartDirectory();
            var origianlDirectory = GetOrigianlDirectory(startDirectoryName);
            if (!origianlDirectory.Exists)
            {
                return;
            }
            var startMenuDirectory = new DirectoryInfo(startDirectoryName);
            string startMenuNewLnkFullPathName;
            //if product name isn't Intel(R) Small Business Advantage will have to create sub-directory
            if (newProductName.ToLowerReplaceCopyrights() !=
                LocalizedMessages.GetMessage(MessagesId.IntelSbaPoweredBy).ToLowerReplaceCopyrights())
            {
                startMenuDirectory.CreateSubdirectory(newProductName);
                startMenuNewLnkFullPathName = newProductName + "\\" + newProductName +
                                              Resources.SetupCompleteViewModel_Powered_by_Intel_Small_Business + ".lnk";
            }
            else
            {
                startMenuDirectory.CreateSubdirectory("Intel\\" + Resources_Wizard.ProductName);
                startMenuNewLnkFullPathName = "Intel\\" + Resources_Wizard.ProductName + "\\" + newProductName +
                                              ".lnk";
            }
            // If the target shortcut already exists under either the (R) or the ® spelling, only
            // the old folder is removed and no copy is made.
            if (File.Exists(startDirectoryName + startMenuNewLnkFullPathName))
            {
                DeleteOldStartMenueShortcut(startDirectoryName, newProductName);
                return;
            }
            startMenuNewLnkFullPathName = startMenuNewLnkFullPathName.Replace("(R)", "®");
            if (File.Exists(startDirectoryName + startMenuNewLnkFullPathName))
            {
                DeleteOldStartMenueShortcut(startDirectoryName, newProductName);
                return;
            }
            // The old folder is removed before the copy; after a five-second pause the copy
            // overwrites any file at the target.
            DeleteOldStartMenueShortcut(startDirectoryName, newProductName);
            Thread.Sleep(5000);
            File.Copy(newLnkFullPathName, startDirectoryName + startMenuNewLnkFullPathName, true);
            WindowsUtils.RefreshDesktop();
        }

        /// <summary>
        /// Deletes the earlier Start menu folder unless its full path equals startDirectoryName
        /// plus the new name. It clears read-only on the folder and deletes each file, only logging
        /// any that fail. The final non-recursive Directory.Delete throws if anything remains, and
        /// that exception reaches the catch in CreateShortcuts.
        /// </summary>
        internal static void DeleteOldStartMenueShortcut(string startDirectoryName, string newProductName)
        {
            var oldShortcutDirectory = GetOrigianlDirectory(startDirectoryName);
            if ((oldShortcutDirectory.FullName != startDirectoryName + newProductName) &&
                oldShortcutDirectory.Exists)
            {
                oldShortcutDirectory.Attributes = oldShortcutDirectory.Attributes & ~FileAttributes.ReadOnly;
                foreach (FileInfo file in oldShortcutDirectory.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception e)
                    {
                        SbaLogger.Instance.Error(e);
                    }
                }

                Directory.Delete(oldShortcutDirectory.FullName);
            }
        }

        /// <summary>
        /// Probes for the earlier Start menu folder in a fixed order: under the fixed parent folder
        /// and then directly under the start folder, each time with OriginalProductName as is, then
        /// with ® as (R), then with (R) as ®. It then tries the same kinds of paths with
        /// Resources_Wizard.ProductName. The last candidate is returned whether or not it exists,
        /// so callers have to check Exists.
        /// </summary>
        internal static DirectoryInfo GetOrigianlDirectory(string startDirectoryName)
        {
            var startMenuOriginalNameWithIntelOriginalPath =
                startDirectoryName + @"Intel\" + OriginalProductName;
            var startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            startMenuOriginalNameWithIntelOriginalPath =
                startDirectoryName + @"Intel\" + OriginalProductName.Replace("®", "(R)");
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            startMenuOriginalNameWithIntelOriginalPath =
                startDirectoryName + @"Intel\" + OriginalProductName.Replace("(R)", "®");
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            //Start Menu directories could still be in the OriginalProductName
            startMenuOriginalNameWithIntelOriginalPath = startDirectoryName + OriginalProductName;
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            startMenuOriginalNameWithIntelOriginalPath = startDirectoryName + OriginalProductName.Replace("®", "(R)");
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            startMenuOriginalNameWithIntelOriginalPath = startDirectoryName + OriginalProductName.Replace("(R)", "®");
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }

            startMenuOriginalNameWithIntelOriginalPath =
                startDirectoryName + @"Intel\" + Resources_Wizard.ProductName;
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            startMenuOriginalNameWithIntelOriginalPath =
                startDirectoryName + @"Intel\" + Resources_Wizard.ProductName.Replace("®", "(R)");
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            startMenuOriginalNameWithIntelOriginalPath =
                startDirectoryName + @"Intel\" + Resources_Wizard.ProductName.Replace("(R)", "®");
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            //Start Menu directories could still be in the OriginalProductName
            startMenuOriginalNameWithIntelOriginalPath = startDirectoryName + Resources_Wizard.ProductName;
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            if (startMenuOriginalDirectory.Exists)
            {
                return startMenuOriginalDirectory;
            }
            startMenuOriginalNameWithIntelOriginalPath = startDirectoryName + Resources_Wizard.ProductName.Replace("®", "(R)");
            startMenuOriginalDirectory = new DirectoryInfo(startMenuOriginalNameWithIntelOriginalPath);
            return startMenuOriginalDirectory;
        }
    }
}
