/*
 * Carries an application name together with its message severity level as one serializable pair
 * object.
 */
using System;

namespace Intel.SBA.IsvSdk.Common
{
    [Serializable]
    public class IsvApplicationNameStatusPair
    {
        /// <summary>
        /// Pairs an application's name with its severity level.
        /// </summary>
        public IsvApplicationNameStatusPair(String name, MessageSeverityLevel severityLevel)
        {
            Name = name;
            SeverityLevel = severityLevel;
        }

        /// <summary>
        /// Leaves Name null and SeverityLevel at the enum's default value until the setters are
        /// called.
        /// </summary>
        public IsvApplicationNameStatusPair()
        {
            
        }
        public String Name { get; set; }

        public MessageSeverityLevel SeverityLevel { get; set; }
    }
}
