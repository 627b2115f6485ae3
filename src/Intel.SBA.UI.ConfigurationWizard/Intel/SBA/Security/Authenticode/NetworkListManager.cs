/*
 * Probes internet connectivity in two steps: it resolves a known host name and checks that the
 * first address matches an expected IP, then downloads a small text file and compares its body
 * exactly. One shared instance caches the result for 60 seconds. A double-checked lock makes
 * concurrent callers wait for a single probe instead of starting their own. If the DNS lookup
 * times out, or fails before completing, a flag is set, and from then on every call returns the
 * cached false for the rest of the process.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;


namespace Intel.SBA.Security.Authenticode
{
    internal class NetworkListManager
    {
        private const String MsftDns = "dns.msftncsi.com";
        private const String MsftIp = "131.107.255.255";
        private const String MsftFile = "http://www.msftncsi.com/ncsi.txt";
        private const String MsftContents = "Microsoft NCSI";

        /// <summary>
        /// Cache lifetime: a probe started at t=0s is reused by calls until t=60s, and the first
        /// call at or after t=60s probes again.
        /// </summary>
        private const Int32 ValidIntervalSeconds = 60;

        static volatile private NetworkListManager _instance = null;
        static private readonly object SyncObject = new object();
        static private readonly object SyncCache = new object();

        private bool _lastResult = false;
        private bool _leak = false;
        /// <summary>
        /// MinValue makes the first call's freshness test fail, so the first access always probes.
        /// </summary>
        private DateTime _lastChecked = DateTime.MinValue;

        private NetworkListManager() { }

        public static NetworkListManager Instance
        {
            get
            {
                // pattern from http://msdn.microsoft.com/en-us/library/ff650316.aspx
                if (_instance == null)
                {
                    lock (SyncObject)
                    {
                        if (_instance == null)
                            _instance = new NetworkListManager();
                    }
                }

                return _instance;
            }
        }

        public bool IsConnectedToInternet
        {
            get
            {
                // Unlocked fast path. The same test repeats inside the lock because another thread
                // may have finished a probe while this one waited.
                if (_leak == true || DateTime.Now < _lastChecked.AddSeconds(ValidIntervalSeconds))
                    return _lastResult;

                try
                {
                    lock (SyncCache)
                    {
                        if (_leak == true || DateTime.Now < _lastChecked.AddSeconds(ValidIntervalSeconds))
                            return _lastResult;
                        // The timestamp is set before probing, so a failed or throwing probe is
                        // also cached as false for the next 60 seconds.
                        _lastChecked = DateTime.Now;

                        // 1. Check the IP
                        IPHostEntry hostEntry = GetHostEntryAsync(MsftDns);
                        // null means the lookup timed out or failed before completing. _leak then
                        // makes every later call return this false without probing.
                        if (hostEntry == null)
                        {
                            _leak = true;
                            _lastResult = false;
                            return _lastResult;
                        }
                        // An empty entry, as returned when the lookup completed but threw, fails
                        // here without setting _leak, so a new probe is tried after the interval.
                        if (hostEntry.AddressList == null || hostEntry.AddressList.Length == 0)
                        {
                            _lastResult = false;
                            return _lastResult;
                        }
                        // Only the first resolved address is compared, as text, against MsftIp.
                        if (!hostEntry.AddressList[0].ToString().Equals(MsftIp))
                        {
                            _lastResult = false;
                            return _lastResult;
                        }

                        // 2. Read the HTML
                        HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(MsftFile);
                        // 10000 ms limit. If GetResponse throws, for example on timeout, control
                        // lands in the catch below, which caches false.
                        webReq.Timeout = 10000;
                        HttpWebResponse webResp = (HttpWebResponse)webReq.GetResponse();
                        if (webResp.StatusCode != HttpStatusCode.OK)
                        {
                            _lastResult = false;
                            return _lastResult;
                        }

                        using (StreamReader sReader = new StreamReader(webResp.GetResponseStream()))
                        {
                            // The body must equal MsftContents under invariant-culture comparison;
                            // any other body gives false.
                            _lastResult = sReader.ReadToEnd().Equals(MsftContents, StringComparison.InvariantCulture);
                            return _lastResult;
                        }
                    }
                }
                catch (Exception)
                {
                    // The lock taken in the try has already been released when the catch runs, so
                    // it is taken again to write the cached result.
                    lock (SyncCache)
                    {
                        // 3. Return False if something goes wrong
                        _lastResult = false;
                        return _lastResult;
                    }
                }
            }
        }

        // Get IP in async mode
        static IPHostEntry GetHostEntryAsync(String hostNameOrAddress)
        {
            IAsyncResult result = null;
            try
            {
                GetHostEntryHandler ghHandler = new GetHostEntryHandler(Dns.GetHostEntry);

                // Runs Dns.GetHostEntry on a pool thread through the delegate's BeginInvoke, so
                // the caller can bound how long it waits.
                result = ghHandler.BeginInvoke(hostNameOrAddress, null, null);

                // Wait in async mode
                if (result.AsyncWaitHandle.WaitOne(5000, false))
                {
                    // After the wait succeeds within 5000 ms, EndInvoke returns the entry or
                    // rethrows the lookup's exception, which the catch below handles.
                    if (result.AsyncWaitHandle != null)
                        result.AsyncWaitHandle.Close();
                    return ghHandler.EndInvoke(result);
                }
                else
                {
                    // On timeout the lookup keeps running in the background and EndInvoke is not
                    // called; null tells the caller that the wait expired.
                    return null;
                }
            }
            catch (Exception)
            {
                try
                {
                    // If the lookup had completed, for example because it threw, an empty
                    // IPHostEntry is returned instead of null, so the caller fails this probe
                    // without setting _leak.
                    if (result != null && result.AsyncWaitHandle != null && result.IsCompleted)
                    {
                        result.AsyncWaitHandle.Close();
                        return new IPHostEntry();
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Matches the signature of Dns.GetHostEntry(string), so BeginInvoke and EndInvoke can wrap
        /// that call.
        /// </summary>
        private delegate IPHostEntry GetHostEntryHandler(String hostNameOrAddress);
    }
}
