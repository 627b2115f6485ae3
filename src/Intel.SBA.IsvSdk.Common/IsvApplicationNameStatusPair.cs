using System;

namespace Intel.SBA.IsvSdk.Common
{
    [Serializable]
    public class IsvApplicationNameStatusPair
    {
        /// <summary>
        /// The first argument is stored as Name even though it is called guid.
        /// </summary>
        public IsvApplicationNameStatusPair(String guid, MessageSeverityLevel value)
        {
            Name = guid;
            SeverityLevel = value;
        }

        public IsvApplicationNameStatusPair()
        {
            
        }
        public String Name { get; set; }

        public MessageSeverityLevel SeverityLevel { get; set; }
    }
}
