using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.ServiceProcess;
using Intel.SBA.Common.Contracts;
using Intel.SBA.ConfigurationData;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.ServiceManager.Tools;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Service
{
    /// <summary>
    /// The service process. It composes the service's MEF parts with the parts that hold its data
    /// (ServiceData, read from the application data folder), its messages and its log; checks for
    /// an upgrade; applies the culture saved by SwitchServiceCulture; starts every ServicePiece and
    /// then lets callers in. Power events go to every piece.
    /// </summary>
    public class SbaService : ServiceBase
    {
        private CompositionContainer _container;
        private List<ServicePiece> _pieces = new List<ServicePiece>();

        public SbaService()
        {
            ServiceName = Intel.SBA.ServiceManager.Common.SbaServiceController.ServiceName;
            CanHandlePowerEvent = true;
        }

        public static void Main()
        {
            Run(new SbaService());
        }

        /// <summary>The parts of the service with the data they import, as the service holds them.</summary>
        internal CompositionContainer Parts
        {
            get { return _container; }
        }

        internal static CompositionContainer Compose()
        {
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(SbaService).Assembly),
                new AssemblyCatalog(typeof(ServiceData).Assembly),
                new AssemblyCatalog(typeof(Messages).Assembly));
            return new CompositionContainer(catalog, true);
        }

        protected override void OnStart(string[] args)
        {
            StartService();
        }

        protected override void OnStop()
        {
            StopService();
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            bool granted = true;
            foreach (ServicePiece piece in _pieces)
            {
                granted &= piece.OnPowerEvent(powerStatus);
            }
            return granted;
        }

        internal void StartService()
        {
            _container = Compose();
            ServiceManager.StartCheckUpgrade();
            string culture = _container.GetExportedValue<EnrollmentData>().LastKnownCulture;
            if (culture != null)
            {
                LocalizedMessages.Culture = new CultureInfo(culture);
            }
            _pieces = new List<ServicePiece>(_container.GetExportedValues<ServicePiece>());
            foreach (ServicePiece piece in _pieces)
            {
                piece.Start();
            }
            ((ServiceManager)_container.GetExportedValue<IServiceManager>()).SetServiceReady(true);
            _container.GetExportedValue<ILogger>().Info("Service started: " + string.Join(", ", _pieces.ConvertAll(piece => piece.GetType().Name)));
        }

        internal void StopService()
        {
            foreach (ServicePiece piece in _pieces)
            {
                piece.Stop();
            }
            ServiceManager.EndCheckUpgrade();
            _container.GetExportedValue<ILogger>().Info("Service stopped");
            _container.Dispose();
            _pieces.Clear();
        }
    }
}
