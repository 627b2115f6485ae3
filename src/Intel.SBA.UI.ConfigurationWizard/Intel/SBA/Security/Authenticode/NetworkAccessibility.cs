/*
 * Reports whether the internet is reachable through one lazily created shared instance. It first
 * asks the OS whether any network interface is up, and only then defers to the cached probe in
 * NetworkListManager; any exception becomes false.
 */
using System;
using System.Net.NetworkInformation;

namespace Intel.SBA.Security.Authenticode
{
    public sealed class NetworkAccessibility
    {
        private NetworkAccessibility() { }

        static private volatile NetworkAccessibility _instance = null;
        static private readonly object SyncObject = new object();

        public static NetworkAccessibility Instance
        {
            get
            {
                // pattern from http://msdn.microsoft.com/en-us/library/ff650316.aspx
                if (_instance == null)
                {
                    // The second null check inside the lock stops two threads that both saw null
                    // from each creating an instance.
                    lock (SyncObject)
                    {
                        if (_instance == null)
                            _instance = new NetworkAccessibility();
                    }
                }

                return _instance;
            }
        }

        public bool IsInternetAvailable()
        {
            try
            {
                // Returning early here skips the probe's DNS lookup and HTTP download, which can
                // each block for seconds.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return false;
                }
                return NetworkListManager.Instance.IsConnectedToInternet;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
