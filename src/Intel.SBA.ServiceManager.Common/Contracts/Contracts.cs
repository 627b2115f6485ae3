using System;
using System.Collections.Generic;
using System.Security;
using Intel.SBA.Common;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Common.Contracts
{
    /// <summary>The service's configuration state and its access check.</summary>
    public interface IServiceManager
    {
        bool ServiceConfigured { get; }

        bool TryValidateAccess(SecureString servicePassword, bool passwordRequired, bool adminRequired, bool serviceConfiguredRequired, out AccessViolationCause accessViolationCause);
    }

    /// <summary>Gives the service's credentials.</summary>
    public interface IServiceCredentials
    {
        ServiceCredentials Credentials { get; }
    }

    /// <summary>The access checks of the service.</summary>
    public interface IServiceAccess
    {
    }

    /// <summary>An application of an independent software vendor, hosted by the service.</summary>
    public interface IIsvApplication
    {
    }

    /// <summary>Exports and imports settings profiles.</summary>
    public interface IExportImportManager
    {
    }

    /// <summary>Keeps the machine awake and shortens its sleep timeout.</summary>
    public interface IPowerManagement
    {
    }

    /// <summary>A feature whose settings move in and out of a settings profile.</summary>
    public interface IExporterImporter
    {
        Guid ApplicationId { get; }

        string Name { get; }

        ExpImpAppStatus StatusDetails { get; }

        object ExportData();

        /// <summary>Empty on success, else the reason of the failure.</summary>
        string ImportData(object data, SecureString key);

        /// <summary>Empty when the data can be imported, else the reason why not.</summary>
        string CanImportData(object data);

        ExpImpProfileStatus CheckData(object data);
    }

    /// <summary>A part that acts when the service is configured or unconfigured.</summary>
    public interface IUnconfigure
    {
        void Configure();

        void Unconfigure();
    }

    /// <summary>An application (feature) of the product, hosted by the service.</summary>
    public interface IApplication
    {
        Guid ApplicationId { get; }

        string Name { get; }

        SeverityLevel SeverityLevel { get; }

        void IgnoreMessage(string applicationId, string applicationName, int applicationSeverityLevel, int eventId, int eventSeverityLevel, string eventTitle, string message, string eventSubId, bool ignore);

        void Repair(MessagesId eventId, string eventSubId);

        /// <summary>Brings the application back after the firmware changed hands.</summary>
        void Recover();
    }

    /// <summary>The applications of independent software vendors.</summary>
    public interface IIsvManager
    {
        void IgnoreMessage(SbaMessage message);

        IEnumerable<IsvUIApplication> EnumerateIsvCarouselApplications();
    }

    /// <summary>Loads the applications' configuration.</summary>
    public interface IApplicationConfigurationManager
    {
        void LoadApplicationData(bool isAuditMode, bool serviceConfigured);
    }

    /// <summary>The UI settings per language.</summary>
    public interface IUiSettingsConfigurationManager
    {
        void LoadUiSettingsData(bool isAuditMode, bool serviceConfigured);

        string GetUiSettingsData(string lang);
    }

    /// <summary>The reseller's UI settings per language.</summary>
    public interface IResellerUiSettingsConfigurationManager
    {
        void LoadResellerUiSettingsData(bool isAuditMode, bool serviceConfigured);
    }

    /// <summary>The service's stored data.</summary>
    public interface IServiceData
    {
        ConfigurationFileLoadStatus FileLoadStatus { get; }

        void Save();

        /// <summary>Forgets the stored data.</summary>
        void Clear();
    }

    /// <summary>The service's log.</summary>
    public interface ILogger
    {
        void Critical(string message);
        void Critical(Exception exception);
        void Error(string message);
        void Error(Exception exception);
        void Error(Exception exception, string message);
        void Warning(string message);
        void Info(string message);
        void Verbose(object message);
        void SupportInfo(string message);
        void SupportInfo(Exception exception, string message);
        void Log(LoggingLevel level, string message);
    }
}
