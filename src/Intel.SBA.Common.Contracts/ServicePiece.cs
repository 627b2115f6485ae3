using System.ServiceProcess;

namespace Intel.SBA.Common.Contracts
{
    /// <summary>
    /// A part of the service that the service host starts, stops and tells of power events.
    /// </summary>
    public abstract class ServicePiece
    {
        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        /// <summary>True grants the power request.</summary>
        public virtual bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            return true;
        }
    }
}
