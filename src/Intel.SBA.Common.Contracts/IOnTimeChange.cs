using System;

namespace Intel.SBA.Common.Contracts
{
    /// <summary>
    /// A part that acts when the system clock was changed.
    /// </summary>
    public interface IOnTimeChange
    {
        void OnTimeChange(object sender, EventArgs e);
    }
}
