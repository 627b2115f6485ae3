/*
 * Wraps a list of UI applications that is created once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    [Serializable]
    [XmlInclude(typeof(List<IsvUIApplication>))]
    public class IsvCarouselData
    {
        private readonly List<IsvUIApplication> _carouselApplications;

        /// <summary>
        /// Has no setter, so XmlSerializer fills the existing list through this getter instead of
        /// replacing it.
        /// </summary>
        public List<IsvUIApplication> CarouselApplications
        {
            get { return _carouselApplications; }
        }

        public IsvCarouselData()
        {
            this._carouselApplications = new List<IsvUIApplication>();
        }
    }
}
