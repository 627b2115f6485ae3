using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Isv software data
    /// </summary>
    public class IsvSoftwareData
    {
        /// <summary>
        /// Returns or sets the executable name
        /// </summary>
        [XmlElement("ExecutableName")]
        public string ExecutableName { get; set; }
        /// <summary>
        /// Returns or sets the product application name
        /// </summary>
        [XmlElement("ApplicationName")]
        public string ApplicationName { get; set; }
        /// <summary>
        /// Returns or sets the executable type
        /// </summary>
        [XmlElement("ExcecutableType")]
        public ExcecutableType ExcecutableType { get; set; }
        /// <summary>
        /// Returns or sets the GUID
        /// </summary>
        [XmlElement("Guid")]
        public string Guid { get; set; }
    }

    /// <summary>
    /// SW Monitor data
    /// </summary>
    [XmlInclude(typeof(List<IsvSoftwareData>)), Serializable]
    public class IsvSwMonitorData
    {
        /// <summary>
        /// List of IsvSoftwareData
        /// </summary>
        private readonly List<IsvSoftwareData> _isvSoftwareData;

        /// <summary>
        /// Returns IsvSoftwareData
        /// </summary>
        public List<IsvSoftwareData> IsvSoftwareData
        {
            get
            {
                return _isvSoftwareData;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public IsvSwMonitorData()
        {
            _isvSoftwareData = new List<IsvSoftwareData>();
        }
    }

    /// <summary>
    /// Isv periodic task data
    /// </summary>
    public class IsvTaskData
    {
        private IsvTaskFrequency _taskFrequency;
        /// <summary>
        /// Returns or sets task's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Returns or sets command path
        /// </summary>
        public string ExecutionCommandPath { get; set; }

        /// <summary>
        /// Returns or sets command arguments
        /// </summary>
        public string ExecutionCommandArguments { get; set; }

        /// <summary>
        /// Returns or sets guid
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Returns or sets task frequency
        /// </summary>
        public IsvTaskFrequency TaskFrequency
        {
            get { return _taskFrequency; }
            set
            {
                // Enum.IsDefined rejects any cast integer that is not a declared member, for
                // example (IsvTaskFrequency)999, so the field only ever holds named values.
                if (!Enum.IsDefined(typeof(IsvTaskFrequency), value))
                {
                    throw new ArgumentOutOfRangeException("IsvTaskFrequency");
                }
                _taskFrequency = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public IsvTaskData()
        {
            // Going through the setter validates the default as well. New tasks run Daily unless
            // changed.
            TaskFrequency = IsvTaskFrequency.Daily;
        }
    }

    /// <summary>
    /// Holder for currentVersion ("Version" field) and serialized type ("InnerXml" field)
    /// </summary>
    [Serializable]
    public class XmlHolder
    {
        /// <summary>
        /// Version of the Isv API
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Inner xml field
        /// </summary>
        public string InnerXml { get; set; }
    }
}
