using System;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>The place of one application tile (1 = first).</summary>
    public class ApplicationPriority
    {
        public Guid ApplicationGUID { get; set; }
        public int Priority { get; set; }
    }
}
