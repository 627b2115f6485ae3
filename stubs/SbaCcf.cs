// Stand-in for the registration with another product's framework (CCF), Intel.SBA.SbaCcf: the
// framework is not installed here. Registering records the product under the framework's registry
// key (HKLM\Software\Intel\CCF\Applications\<ProductName>); the check reads it back. Compiled into
// the service (004).
using Intel.SBA.Common.Configuration;
using Microsoft.Win32;

namespace Intel.SBA.SbaCcf
{
    public static class SbaCcfCfg
    {
        private const string ApplicationsKey = @"Software\Intel\CCF\Applications";

        /// <summary>True when the product was newly registered.</summary>
        public static bool RegisterSbaIntoCcf()
        {
            if (IsSbaRegistryToCcf())
            {
                return false;
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ApplicationsKey + "\\" + GlobalApplicationInfo.ProductName))
            {
                key.SetValue("ApplicationId", GlobalApplicationInfo.SbaUiGuid.ToString());
            }
            return true;
        }

        public static bool IsSbaRegistryToCcf()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ApplicationsKey + "\\" + GlobalApplicationInfo.ProductName))
            {
                return key != null;
            }
        }
    }
}
