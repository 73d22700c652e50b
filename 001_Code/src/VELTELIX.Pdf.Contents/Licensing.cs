using System;
using System.Collections.Generic;

namespace VELTELIX.Pdf.Contents
{
    // The licence check of the PDF library (PdfContentContainer.CheckLicense). Keys are recorded
    // per product level; a product type counts as licensed only when a recorded key validates for
    // it. Key validation is the vendor's and is not part of the source, so no key validates: the
    // library runs as a trial and stamps its trial mark on every page.

    internal enum LicenseLevel
    {
        Pdf,
    }

    // The product types a licence for the PDF library covers.
    internal class LicenseFeatures
    {
        public Type[] ProductTypes
        {
            get { return new Type[] { typeof(HtmlToPdf) }; }
        }
    }

    internal static class LicenseLogger
    {
        private static readonly Dictionary<LicenseLevel, List<string>> keys = new Dictionary<LicenseLevel, List<string>>();

        // Records a licence key given to the library.
        public static void Log(LicenseLevel level, string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            lock (keys)
            {
                List<string> list;
                if (!keys.TryGetValue(level, out list)) keys[level] = list = new List<string>();
                if (!list.Contains(key)) list.Add(key);
            }
        }

        internal static string[] GetKeys(LicenseLevel level)
        {
            lock (keys)
            {
                List<string> list;
                return keys.TryGetValue(level, out list) ? list.ToArray() : new string[0];
            }
        }
    }

    // Reports the trial mode once per level.
    internal static class LicenseReporter
    {
        private static readonly HashSet<LicenseLevel> reported = new HashSet<LicenseLevel>();

        public static void Report(LicenseLevel level)
        {
            lock (reported)
            {
                if (!reported.Add(level)) return;
            }
            System.Diagnostics.Trace.WriteLine("VELTELIX.Pdf: no valid licence found; running as a trial version (each page carries the trial mark).");
        }
    }

    internal class LicenseManager
    {
        private static readonly LicenseManager instance = new LicenseManager();
        private readonly List<LicenseFeatures> features = new List<LicenseFeatures>();

        public static LicenseManager Instance
        {
            get { return instance; }
        }

        public void Register(LicenseFeatures feature)
        {
            lock (this.features) this.features.Add(feature);
        }

        public bool IsLicensed(Type productType)
        {
            lock (this.features)
            {
                foreach (LicenseFeatures feature in this.features)
                {
                    if (Array.IndexOf(feature.ProductTypes, productType) < 0) continue;
                    foreach (string key in LicenseLogger.GetKeys(LicenseLevel.Pdf))
                    {
                        if (Validate(key, productType)) return true;
                    }
                }
            }
            return false;
        }

        // The vendor's key check is not in the source: no key is accepted.
        private static bool Validate(string key, Type productType)
        {
            return false;
        }
    }
}
