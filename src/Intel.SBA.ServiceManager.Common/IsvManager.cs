using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common.Contracts;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// The applications of independent software vendors shown in the carousel, as the service
    /// stores them.
    /// </summary>
    [Export(typeof(IIsvManager))]
    public class IsvManager : IIsvManager
    {
        private readonly IsvCarouselData _carouselData;
        private readonly IServiceData _serviceData;

        [ImportingConstructor]
        public IsvManager(IsvCarouselData carouselData, IServiceData serviceData)
        {
            _carouselData = carouselData;
            _serviceData = serviceData;
        }

        public IEnumerable<IsvUIApplication> EnumerateIsvCarouselApplications()
        {
            return _carouselData.CarouselApplications;
        }

        /// <summary>The application's state becomes the one the handled message leaves it in.</summary>
        public void IgnoreMessage(SbaMessage message)
        {
            var application = _carouselData.CarouselApplications.FirstOrDefault(app => app.Guid != null && new System.Guid(app.Guid) == message.ApplicationId);
            if (application != null)
            {
                application.SeverityLevel = (int)message.ApplicationSeverityLevel;
                _serviceData.Save();
            }
        }
    }
}
