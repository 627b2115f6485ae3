using System;

namespace Intel.SBA.UI.ConfigurationWizard.Internal
{
    /// <summary>
    /// The editions of the wizard (flags): a page names the editions it appears in.
    /// </summary>
    [Flags]
    public enum Product
    {
        Oem = 1,
        Sba = 2,
        SbaUpdate = 4,
        All = Oem | Sba | SbaUpdate
    }
}
