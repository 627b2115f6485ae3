/*
 * Finds and deletes the product's shortcuts, and works out where its Start Menu folder and main
 * shortcut should be. DeleteAllSbaShorcuts resolves each .lnk under a folder through Shell32 and
 * deletes those whose target is the product executable. GetProductFolderName and GetLinkName try
 * the product name in each supported language, first as returned and then with "(R)" turned into
 * "®", and take the first path that exists. If none exists, they build the name from the current
 * culture. IsDefaultProductName picks between the default-name lookup and the custom-branded one.
 */
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI.Properties;
using Intel.SBA.ServiceManager;
using Intel.SBA.Utils;
using System;
using System.Globalization;
using System.IO;
using CommonLocalizedMessages = Intel.SBA.Utils.LocalizedMessages;


namespace SBA_Proxy
{
    public static class DeleteShortcutsHelper
    {
        public static void DeleteAllSbaShorcuts(string folderPath)
        {
            // Path.GetDirectoryName gives null for a drive root, so a root folder is never
            // scanned.
            if (Path.GetDirectoryName(folderPath) == null) return;
            // AllDirectories also takes shortcuts in subfolders.
            var files = Directory.GetFiles(folderPath, "*.lnk", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                // Each shortcut has its own try, so a link the shell cannot resolve is logged and
                // the scan goes on.
                try
                {
                    var dir = Path.GetDirectoryName(file);
                    var shell = new Shell32.ShellClass();
                    var folder = shell.NameSpace(dir);
                    var filename = Path.GetFileName(file);
                    var objects = folder.Items().Item(filename);
                    // GetLink is cast to ShellLinkObject so the shortcut's target path can be
                    // read.
                    var link = (Shell32.ShellLinkObject)(objects.GetLink);
                    // Only links whose target contains the executable name, in any letter case,
                    // are deleted.
                    if (link.Path.ContainsIgnoreCase("IntelSmallBusinessAdvantage.exe"))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception ex)
                {
                    SbaLogger.Instance.Info(ex.ToString());
                }
            }
        }

        /// <summary>
        /// A custom product name is returned as directoryPath\ProductName without checking that it
        /// exists. The default name is looked up under an "Intel" subfolder instead.
        /// </summary>
        private static string GetProductFolderName(string directoryPath)
        {
            var strPath = ProductName;
            var strAdvantage = Path.Combine(directoryPath, strPath);
            bool folderExists = false;
            if (IsDefaultProductName)
            {
                foreach (string language in LocalizationHelper.SupportedLanguages)
                {
                    strPath = CommonLocalizedMessages.GetMessage(MessagesId.IntelSba, new CultureInfo(language)).ToLowerReplaceCopyrights();
                    strAdvantage = Path.Combine(Path.Combine(directoryPath, "Intel"), strPath);
                    if (Directory.Exists(strAdvantage))
                    {
                        folderExists = true;
                        break;
                    }
                    // Tries the same folder spelled with "®", in case it was created that way.
                    strAdvantage = strAdvantage.Replace("(R)", "®");
                    if (Directory.Exists(strAdvantage))
                    {
                        folderExists = true;
                        break;
                    }
                }
                if (!folderExists)
                {
                    // Fallback uses the current culture's name, and this folder may not exist.
                    strAdvantage = Path.Combine(Path.Combine(directoryPath, "Intel"), CommonLocalizedMessages.GetMessage(MessagesId.IntelSba).ToLowerReplaceCopyrights());
                }
            }
            return strAdvantage;
        }

        public static string StartMenuFolder
        {
            get
            {
                return GetProductFolderName(WindowsUtils.GetPublicStartDirectory());
            }
        }

        public static string GetLinkName(string directoryPath)
        {
            // The custom-branding loop changes the shared Resources.Culture, so the original is
            // saved here and put back after the search.
            var originalCulture = Resources.Culture;

            var strPath = String.Empty;
            bool fileExists = false;
            var strAdvantage = ProductName;
            if (IsDefaultProductName)
            {
                foreach (string language in LocalizationHelper.SupportedLanguages)
                {
                    strAdvantage = CommonLocalizedMessages.GetMessage(MessagesId.IntelSba, new CultureInfo(language)).ToLowerReplaceCopyrights();
                    strPath = Path.Combine(directoryPath, strAdvantage + ".lnk");
                    if (File.Exists(strPath))
                    {
                        fileExists = true;
                        break;
                    }
                    strPath = strPath.Replace("(R)", "®");
                    if (File.Exists(strPath))
                    {
                        fileExists = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (string language in LocalizationHelper.SupportedLanguages)
                {
                    Resources.Culture = new CultureInfo(language);
                    // A custom-branded shortcut is named as the product name followed by the
                    // localized "powered by" text for that language.
                    var strBrandingSkin = strAdvantage + Resources.SetupCompleteViewModel_Powered_by_Intel_Small_Business;
                    strPath = Path.Combine(directoryPath, strBrandingSkin + ".lnk");
                    if (File.Exists(strPath))
                    {
                        fileExists = true;
                        break;
                    }
                    strPath = strPath.Replace("(R)", "®");
                    if (File.Exists(strPath))
                    {
                        fileExists = true;
                        break;
                    }
                }
            }
            // This must be restored before the fallback below, so that its suffix is in the
            // original culture.
            Resources.Culture = originalCulture;

            if (!fileExists)
            {
                // Default name: "®" is written as "(R)". Custom name: a product "Acme" gives
                // "Acme" plus the current-culture suffix with "(R)" turned into "®", then ".lnk".
                var originalProductName = IsDefaultProductName
                                        ? ProductName.Replace("®", "(R)")
                                        : ProductName + Resources.SetupCompleteViewModel_Powered_by_Intel_Small_Business.Replace("(R)", "®");
                strPath = Path.Combine(directoryPath, originalProductName + ".lnk");
            }

            return strPath;
        }

        /// <summary>
        /// Compares the configured name with the current culture's default name after
        /// ToLowerReplaceCopyrights, ignoring case.
        /// </summary>
        public static bool IsDefaultProductName
        {
            get
            {
                return ProductName.ToLowerReplaceCopyrights().
                    Equals(CommonLocalizedMessages.GetMessage(MessagesId.IntelSba).ToLowerReplaceCopyrights(), StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public static string ProductName
        {
            get
            {
                return GlobalApplicationInfo.ProductName;
            }
        }

    }
}
