/*
 * Keeps one shared, lazily created record of the platform type and its feature flags. The first
 * Instance access builds it under a lock, and the constructor runs platform discovery and then
 * feature discovery. As written these set the platform to Sbt and mark only SbtFw as present.
 * Callers query through HasFeature and MyPlatform, and ToString renders the result.
 */
using System.Collections.Generic;
using Intel.SBA.Utils;

namespace Intel.SBA.Common
{
    public class PlatformFeatureManager : IPlatformFeatureManager
    {
        /// <summary>
        /// volatile so a thread reading _instance outside the lock sees a fully constructed object
        /// once it is published.
        /// </summary>
        private static volatile IPlatformFeatureManager _instance = null;
        private static readonly object SyncObject = new object();

        private static readonly SbaLogger Logger = SbaLogger.Instance;

        private Platform _platform;
        private Dictionary<PlatformFeature, bool> _features;

        public static IPlatformFeatureManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncObject)
                    {
                        // Rechecked inside the lock so two threads that both saw null cannot each
                        // construct an instance.
                        if (_instance == null)
                            _instance = new PlatformFeatureManager();
                    }
                }
                return _instance;
            }
        }

        private PlatformFeatureManager()
        {
            // Must be created before DiscoverPlatformFeatures, which adds to it.
            _features = new Dictionary<PlatformFeature, bool>();
            DiscoverPlatform();
            DiscoverPlatformFeatures();
        }

        public Platform MyPlatform
        {
            get { return _platform; }
        }

        public bool HasFeature(PlatformFeature feature)
        {
            // Features never recorded, such as ConnectedStandby, answer false, the same as a
            // feature recorded as false.
            if (!_features.ContainsKey(feature))
            {
                return false;
            }

            return _features[feature];
        }

        public override string ToString()
        {
            string features = "Platform: " + PlatformToString(MyPlatform) + ", Platform features: ";

            bool first = true;
            // Only true entries are listed, comma-separated; with the current data the result is
            // "Platform: Sbt, Platform features: SBT Firmware".
            foreach (KeyValuePair<PlatformFeature, bool> p in _features)
            {
                if (p.Value)
                {
                    if (!first) features += ", ";

                    features += FeatureToString(p.Key);
                    first = false;
                }
            }

            return features;
        }

        private string FeatureToString(PlatformFeature f)
        {
            switch (f)
            {
                case PlatformFeature.ConnectedStandby: return "ConnectedStandby";
                case PlatformFeature.LmsService: return "LMS service";
                case PlatformFeature.SbtFw: return "SBT Firmware";
                default:
                    // Also reached for Undefined and PowerPackagePerformance.
                    return "No features";
            }
        }

        private string PlatformToString(Platform p)
        {
            switch (p)
            {
                case Platform.Sbt: return "Sbt";
                case Platform.CloverTrail: return "CloverTrail";
                case Platform.Dev: return "Dev";
                case Platform.DevSbt: return "DevSbt";
                // Undefined and DETACHABLE both fall through to here.
                default: return "No platform";
            }
        }

        private void DiscoverPlatform()
        {
            _platform = Platform.Undefined;

            // Overwrites the Undefined set above, so the platform always ends up Sbt.
            _platform = Platform.Sbt;
        }

        private void DiscoverPlatformFeatures()
        {
            // Dictionary.Add throws on a duplicate key; this runs only once, from the constructor.
            _features.Add(PlatformFeature.SbtFw, true);
        }
    }
}
