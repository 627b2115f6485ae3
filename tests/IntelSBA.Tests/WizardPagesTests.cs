using System;
using System.IO;
using System.Linq;
using Intel.SBA.Common.Configuration;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.SoftwareMonitor.UI.ViewModel;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete;
using Intel.SBA.Utils;
using Xunit;

namespace IntelSBA.Tests
{
    /// <summary>
    /// The wizard's later pages where Mono can follow them: the files Setup complete saves
    /// for the software monitor page, as the wizard and the product read them back. The pages
    /// themselves, CabCreator (its static fields read the pages' base) and ShortcutsManager derive
    /// from or read ConfigurationWizardViewModelBase, whose BitmapImage fields need WPF: not loadable here.
    /// </summary>
    [Collection("Wizard")]
    public class WizardPagesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "wizp-" + Guid.NewGuid()) + Path.DirectorySeparatorChar;
        private readonly string _oldFolder = GlobalApplicationInfo.ApplicationDataPath;

        public WizardPagesTests()
        {
            Directory.CreateDirectory(_folder);
            GlobalApplicationInfo.ApplicationDataPath = _folder;
        }

        public void Dispose()
        {
            GlobalApplicationInfo.ApplicationDataPath = _oldFolder;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SoftwareMonitorFilesHoldTheProgramsTheirOrderAndTranslations()
        {
            string prefix = LocalizedMessages.GetMessage(NonLocalizedMessagesId.SoftwareMonitorData);
            var program = new SoftwareData { ApplicationName = "Backup agent", Guid = Guid.NewGuid(), ExecutableName = "bkagent", IsService = true, IsResellerTask = true };
            // As the page's validation leaves them and Setup complete saves them: the new file, the order.
            var saved = new SoftwareMonitorXmlData { FullFileName = _folder + prefix + "123.5.xml" };
            saved.SoftwareData.Add(program);
            saved.Save();
            var order = SoftwareMonitorOrderAndDefaultData.Load();
            order.SoftwarePrioritiesAndIsRecommended.Add(new SoftwarePriorityAndIsRecommended { SoftwareGuid = program.Guid, Priority = 1, IsRecommended = true });
            order.Save();
            new SoftwareMonitorXmlData { FullFileName = _folder + prefix + "Intel.xml", SoftwareData = { new SoftwareData { ApplicationName = "Own", Guid = Guid.NewGuid() } } }.Save();

            // A translation: the per-language copy (LocalizeXml) with the translated name, in the language's folder.
            SoftwareMonitorXmlData french = new LocalizeXml("fr-FR", saved).SoftwareMonitorUiSettingsData;
            french.SoftwareData[0].ApplicationName = "Agent de sauvegarde";
            french.FullFileName = Path.Combine(_folder + "fr-FR", prefix + "123.5.xml");
            french.Save();

            // The programs the OEM and resellers added (the order and the product's own file are not among them).
            SoftwareData read = NonIntelSoftwareMonitorData.Load().SoftwareData.Single();
            Assert.Equal(new object[] { "Backup agent", program.Guid, "bkagent", true, true },
                new object[] { read.ApplicationName, read.Guid, read.ExecutableName, read.IsService, read.IsResellerTask });
            SoftwareData translated = NonIntelSoftwareMonitorData.LoadLocalizedSwMonitor("fr-FR").Single();
            Assert.Equal(new object[] { "Agent de sauvegarde", program.Guid, "bkagent", true },
                new object[] { translated.ApplicationName, translated.Guid, translated.ExecutableName, translated.IsService });
            Assert.Equal("Own", IntelSoftwareMonitorData.Load().SoftwareData.Single().ApplicationName);

            SoftwarePriorityAndIsRecommended priority = SoftwareMonitorOrderAndDefaultData.Load().SoftwarePrioritiesAndIsRecommended.Single();
            Assert.Equal(new object[] { program.Guid, 1, true }, new object[] { priority.SoftwareGuid, priority.Priority, priority.IsRecommended });
        }
    }
}
