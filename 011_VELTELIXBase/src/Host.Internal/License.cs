/*
 * Validates licenses per product edition. Four static managers, one per edition, hold the
 * registered licenses. For every licensed type, each manager builds a child verifier that holds
 * that type's features. AddLicense rebuilds the type-to-verifier table and checks the registered
 * ids against revoked keys. IsLicensedFor turns a ValidateInstance status into a boolean or an
 * exception, and ValidateInstance initializes the provider once, checks revocation, then matches
 * the assembly's major version against the type's features. SetValidator must be called before
 * validating or adding licenses, because the provider is used without a null check.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections;
using System.ComponentModel;

namespace Host.Internal
{
    /// <exclude/>
    /// <summary>
    /// Generates validation results.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// Shared instance.
        /// </summary>
        public static LicenseManager Standard
        {
            get
            {
                return standard;
            }
        }

        public static LicenseManager Professional
        {
            get
            {
                return professional;
            }
        }

        public static LicenseManager Enterprise
        {
            get
            {
                return enterprise;
            }
        }

        public static LicenseManager Ultimate
        {
            get
            {
                return ultimate;
            }
        }

        /// <summary>
        /// Maps an edition to its shared manager. Any edition value outside the four listed returns
        /// null, so callers must check before use.
        /// </summary>
        internal static LicenseManager GetForEdition(Edition edition)
        {
            switch (edition)
            {
                case Edition.Standard: return standard;
                case Edition.Professional: return professional;
                case Edition.Enterprise: return enterprise;
                case Edition.Ultimate: return ultimate;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates an edition-level manager. The registry path ends with the edition's integer
        /// value, so each edition keeps its own revoked-key history.
        /// </summary>
        private LicenseManager(Edition edition)
        {
            this.edition = edition;
            this.registryPath = "Control Panel\\Accessibility\\Timeout\\{B2C69DE4-D12E-46a1-B7C9-AF4BB5F76024}\\1_" + ((int)edition).ToString();
        }

        /// <summary>
        /// Returns the part of a key before the first '-' when the key contains one, e.g.
        /// "AB12-CD34" gives "AB12". A key without '-', or an empty key, comes back unchanged.
        /// </summary>
        public static string GetBaseKey(string key)
        {
            string[] vals = key.Split('-');
            if (vals.Length > 1)
                key = vals[0];
            return key;
        }

        /// <summary>
        /// Creates a per-type verifier that shares the owner's provider and remembers the license
        /// that supplied its first feature. Its edition, registry path and tables stay unset,
        /// because only features, provider and license are used on it.
        /// </summary>
        private LicenseManager(LicenseManager owner, LicenseInfo license)
        {
            this.provider = owner.provider;
            this.license = license;
        }

        /// <summary>
        /// Features collected for one type on a verifier instance; null on edition-level managers.
        /// </summary>
        private LicenseFeature[] features;

        /// <summary>
        /// Copies the current features plus the new one into a fresh array each time, so
        /// CheckFeatures sees a replaced array rather than one modified in place.
        /// </summary>
        private void AddFeature(LicenseFeature feature)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            if (this.features != null)
                list.AddRange(this.features);
            list.Add(feature);
            this.features = (LicenseFeature[])list.ToArray(typeof(LicenseFeature));
        }

        /// <summary>
        /// Looks first for a feature with no host whose version string equals the requested one
        /// exactly, e.g. "23.0". Expired features are skipped unless includeExpired is set. If none
        /// matches, the whole feature array goes to the provider, which also sets hostMismatch.
        /// </summary>
        private bool CheckFeatures(object instance, string version, bool includeExpired, out bool hostMismatch)
        {
            hostMismatch = false;
            LicenseFeature[] arr = features;
            for (int n = 0; n < arr.Length; n++)
            {
                LicenseFeature item = arr[n];
                if (item.IsExpired && !includeExpired)
                    continue;
                if (item.Host == null && item.Version == version && (includeExpired || !item.IsExpired))
                    return true;
            }
            return this.provider.ValidateLicense(instance, version, features, includeExpired, out hostMismatch);
        }

        /// <summary>
        /// Tries unexpired features first. Only if that fails and a match appears once expired
        /// features are allowed does it throw an expiry exception naming the instance's type.
        /// hostMismatch ends up as set by the second, expired-inclusive attempt.
        /// </summary>
        private bool CheckFeatures(object instance, string version, out bool hostMismatch)
        {
            hostMismatch = false;
            if (this.CheckFeatures(instance, version, false, out hostMismatch))
                return true;
            if (this.CheckFeatures(instance, version, true, out hostMismatch))
            {
                if (instance != null)
                    throw new Exception(string.Format("The license for {0} has expired.", instance.GetType().Name));
                else
                    throw new Exception("The license has expired.");
            }
            return false;
        }

        /// <summary>
        /// Set the implementation of the license validator.
        /// </summary>
        public void SetValidator(LicenseProviderBase validator)
        {
            // Verifiers created by later AddLicense calls copy this provider, while verifiers
            // already built keep the one they were given.
            provider = validator;
        }

        /// <summary>
        /// Determines if the specified result is OK.
        /// </summary>
        public static bool IsValid(LicenseStatus status)
        {
            // Tests only the Valid flag, so a combined Valid | Free status also counts as valid.
            return (status & LicenseStatus.Valid) != 0;
        }

        /// <summary>
        /// Determines if the specified result is a free license.
        /// </summary>
        public static bool IsFree(LicenseStatus status)
        {
            return (status & LicenseStatus.Free) != 0;
        }

        /// <summary>
        /// Returns a status rather than throwing when a license is missing or does not match. It
        /// still throws on provider load failure, revocation and expiry. When the provider says the
        /// instance needs no check, it returns Valid at once.
        /// </summary>
        private LicenseStatus ValidateInstance(object instance, System.Type type, string version)
        {
            string typeName = null;
            if (type != null)
                typeName = type.ToString();

            if (!provider.ShouldValidate(instance))
            {
                return LicenseStatus.Valid; // special case. we allow voiding license verification.
            }

            // A failed Initialize is remembered, so later calls fail with the same message instead
            // of retrying.
            if (this.loadError != null)
                throw new System.Exception(this.loadError);

            // Double-checked initialization. initialized is set before Initialize runs, so the
            // provider is initialized at most once even if it throws.
            if (!this.initialized)
            {
                // The lock is on the type object, so all editions and all verifiers share one
                // lock.
                lock (typeof(LicenseManager))
                {
                    if (!this.initialized)
                    {
                        this.initialized = true;
                        try
                        {
                            this.provider.Initialize();
                        }
                        catch (System.Exception ex)
                        {
                            DiagnosticHelper.cihe("Load License Error: " + ex.Message);
                            this.loadError = ex.Message;
                            throw;
                        }
                    }
                }
            }

            // Throws when any registered license id is revoked; this runs on every validation.
            this.CheckRevoked();

            // Reads the verifier table under the same lock that AddLicense holds while replacing
            // it.
            lock (typeof(LicenseManager))
            {
                LicenseManager verifier = (LicenseManager)this.verifiers[type];
                if (verifier == null)
                {
                    DiagnosticHelper.cihe("No license found. Type={0}, Version = {1}", typeName, version);
                    return LicenseStatus.NotFound;
                }

                bool hostMismatch;
                bool found = verifier.CheckFeatures(instance, version, out hostMismatch);

                if (!found)
                {
                    if (hostMismatch)
                    {
                        return LicenseStatus.HostMismatch;
                    }
                    else
                    {
                        string licid = null;
                        if (verifier.license != null)
                            licid = verifier.license.LicenseId;
                        DiagnosticHelper.cihe("Has license but not valid, Type={0}, Version={1}, License ID= {2}", typeName, version, licid);
                        return LicenseStatus.Invalid;
                    }
                }
                else
                {
                    // Bit value 2 in the terms' Flags marks a free license; the result then
                    // carries both Valid and Free.
                    bool isFreeLicense = (verifier.license.Terms.Flags & 2) != 0;
                    LicenseStatus rslt = LicenseStatus.Valid;
                    if (isFreeLicense)
                        rslt |= LicenseStatus.Free;

                    return rslt;
                }
            }
        }

        /// <summary>
        /// Gets the exception text due to validation fail.
        /// </summary>
        public string GetInvalidLicenseMessage(string licenseId = null)
        {
            // Without an id the message opens with a generic phrase; with one, e.g. "X1", it opens
            // "License 'X1'". Both continue with the build version and this edition's product
            // name.
            string red = "A license key is provided but";
            if (licenseId != null)
                red = string.Format("License '{0}'", licenseId);

            return red + string.Format(" is not valid for this build or this product (Build: {0}, Product: {1}). ", LicenseUtil.GetVersion(), ProductNames.GetProductName(this.edition)) +
                "Each version uses a different license key. Please make sure your license key version matches your DLL version. If you are testing a new version with an old license key, please remove your old license key to avoid this exception.";
        }

        public bool IsLicensedFor(object instance, System.Type type)
        {
            // Validates against the assembly's major version written as "Major.0", e.g. version
            // 23.2.10 gives "23.0".
            System.Version version = LicenseUtil.GetVersion();
            string v = string.Format("{0}.0", version.Major);
            LicenseStatus r = LicenseStatus.Valid;
            // r is assigned inside the delegate and read after RunImpersonated returns.
            ThreadSecurityScope.RunImpersonated(delegate 
            {
                r = ValidateInstance(instance, type, v);
                if (!IsValid(r))
                {
                    // When BuildCheck.gftl(null) returns true, a failing status becomes Valid.
                    // Otherwise Invalid and HostMismatch throw, while NotFound falls through and
                    // yields false.
                    if (BuildCheck.gftl(null))
                    {
                        r = LicenseStatus.Valid;
                    }
                    else if (r == LicenseStatus.Invalid)
                    {
                        throw new System.Exception(GetInvalidLicenseMessage());
                    }
                    else if (r == LicenseStatus.HostMismatch)
                    {
                        throw new System.Exception("Host name in the license file does not match the actual host in the Url.");
                    }
                }
                if (r == LicenseStatus.Free)
                {
                    throw new System.Exception("Free license is not supported by this version.");
                }
            });
            return r == LicenseStatus.Valid;
        }

        /// <summary>
        /// Verifies an instance type.
        /// </summary>
        /// <param name="type">Type of the instance to verify.</param>
        /// <returns>The validation result.</returns>
        public bool IsTypeLicensed(System.Type type)
        {
            // Validates with no instance, so ShouldValidate receives null and an expiry message
            // names no type.
            return this.IsLicensedFor(null, type);
        }

        /// <summary>
        /// The four edition managers are created once at type initialization and shared by all
        /// callers.
        /// </summary>
        private static LicenseManager standard = new LicenseManager(Edition.Standard);
        private static LicenseManager professional = new LicenseManager(Edition.Professional);
        private static LicenseManager enterprise = new LicenseManager(Edition.Enterprise);
        private static LicenseManager ultimate = new LicenseManager(Edition.Ultimate);

        private string[] LoadHistory()
        {
            // Reads the revoked-key history once per manager and caches it. The cache is set to an
            // empty array before the read, so a missing key, a missing value or any registry or
            // decoding error leaves an empty history that is not read again.
            if (this.history != null)
                return this.history;
            this.history = new string[0];
            try
            {
                using (Microsoft.Win32.RegistryKey key =
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this.registryPath))
                {
                    if (key != null)
                    {
                        string val = key.GetValue("1") as string;
                        if (val != null)
                        {
                            // Stored as one encoded string of '|'-separated keys, the form
                            // SaveHistory writes.
                            val = TextCodec.Decode(val);
                            this.history = val.Split('|');
                        }
                    }
                }
            }
            catch { }
            return this.history;
        }

        private void SaveHistory(string key)
        {
            // Adds a key to the stored history unless it is already present, rewriting the whole
            // value. Registry errors are ignored, so the key may not persist.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            list.AddRange(this.LoadHistory());
            if (list.IndexOf(key) >= 0)
                return;
            list.Add(key);
            try
            {
                using (Microsoft.Win32.RegistryKey regKey =
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey(this.registryPath))
                {
                    string val = string.Empty;
                    foreach (string s in list)
                    {
                        if (val != string.Empty)
                            val += "|";
                        val += s;
                    }
                    val = TextCodec.Encode(val);
                    regKey.SetValue("1", val);
                }
            }
            catch { }
        }

        private void CheckRevoked()
        {
            // Compares the base part of every registered license id, as GetBaseKey returns it,
            // against keys from the provider, the stored history and a fixed list. On the first
            // match the key is saved to history and the manager is marked revoked. From then on
            // every call throws without checking again.
            if (!this.revoked)
            {
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                list.AddRange(this.provider.GetKeys());
                list.AddRange(this.LoadHistory());

                // Fixed keys checked in addition to the provider's keys and the stored history.
                list.Add("7891443946");
                list.Add("8440678811");
                list.Add("6WY556157K105134L");
                list.Add("20241830304");
                list.Add("5HB32586XA743713R");
                list.Add("8702143121");
                list.Add("CP842188C7OO");
                list.Add("40205159818");
                list.Add("40240827405");
                list.Add("4S17843289213133L");
                list.Add("3TJ16893HH1506209");
                list.Add("36H96826H54645303");
                list.Add("40951875966");
                list.Add("40966056027");
                list.Add("61630184321");
                list.Add("2TR06203V0411905F");
                list.Add("40599966932");
                list.Add("91D21820TK3306716");
                list.Add("41848273227");
                list.Add("23874927XY5721733");
                list.Add("42249684670");
                list.Add("42359882144");
                list.Add("42747850683");
                list.Add("CPPH0R04X17T");
                list.Add("4JJ62175MU974764V");
                list.Add("6CB8679008292323H");
                list.Add("42717665359");
                list.Add("7771754153");
                list.Add("43112555162");

                list.Add("sq.RYoUs3vJpxovQ482fySSb3q8mKGZY");
                list.Add("sq.xkCCm4hF6UcZWhlNd3oWgE0B1XLZY");
                list.Add("sq.LlWhXkZH5H27G2sxJBzQphxFKUXZY");

                // Stops both loops at the first match, so at most one key is saved per call.
                foreach (string s in list)
                {
                    foreach (string s2 in this.licenseIds)
                    {
                        string t = GetBaseKey(s2);
                        if (t == s)
                        {
                            this.SaveHistory(s);
                            this.revoked = true;
                            break;
                        }
                    }
                    if (this.revoked)
                        break;
                }
            }
            if (this.revoked)
                throw new System.Exception("The license is invalid, the order associated with the license has been canceled.");
        }

        internal void AddLicense(LicenseInfo license, bool reset)
        {
            // Registers a license under its id, replacing any earlier one with the same id, then
            // rebuilds the type-to-verifier table from all registered licenses. The revocation
            // check runs after the license is stored, so a revoked license stays registered and
            // the exception reaches the caller.
            if (reset)
            {
                this.provider.Reset();
            }
            lock (typeof(LicenseManager))
            {
                this.licenses[license.LicenseId] = license;

                DiagnosticHelper.cihe("Add license id:" + license.LicenseId);

                // Update the list of verifiers.
                System.Collections.Hashtable verifiers = new System.Collections.Hashtable();
                // Each type gets one verifier, tied to the first license met in the table's
                // iteration order. Features from other licenses for the same type are added to
                // that verifier.
                foreach (LicenseInfo licx in this.licenses.Values)
                {
                    LicenseFeature[] arr = licx.Features;
                    for (int n = 0; n < arr.Length; n++)
                    {
                        LicenseFeature item = arr[n];
                        System.Type type = this.provider.GetLicenseType(item.Type);
                        // Features whose type name the provider cannot resolve are logged and
                        // skipped.
                        if (type == null)
                        {
                            DiagnosticHelper.cihe("Item type not found for:" + item.Type);
                            continue;
                        }
                        LicenseManager ose = (LicenseManager)verifiers[type];
                        if (ose == null)
                        {
                            ose = new LicenseManager(this, licx);
                            verifiers[type] = ose;
                        }

                        DiagnosticHelper.cihe("Add license for type:" + type.ToString());
                        ose.AddFeature(item);
                    }
                }
                this.verifiers = verifiers;
                // The id list is replaced with a new list; CheckRevoked and GetLicenseKeys read
                // it.
                System.Collections.ArrayList licenseIds = new System.Collections.ArrayList();
                foreach (string licenseId in this.licenses.Keys)
                    licenseIds.Add(licenseId);
                this.licenseIds = licenseIds;
            }

            this.CheckRevoked();
        }

        internal string[] GetLicenseKeys()
        {
            // Returns a copy of the registered ids, or null rather than an empty array when none
            // are registered.
            if (this.licenseIds != null && this.licenseIds.Count > 0)
            {
                string[] arr = new string[this.licenseIds.Count];
                this.licenseIds.CopyTo(0, arr, 0, arr.Length);
                return arr;
            }
            return null;
        }

        private static int HexValue(char c)
        {
            // Expects a digit or a lowercase a–f, e.g. 'c' gives 12 and '7' gives 7. Uppercase
            // letters fall into the digit branch and give values above 15.
            if (c >= 'a')
                return c - 'a' + 10;
            return c - '0';
        }

        private static string DecodeHex(string text)
        {
            // Reads each pair of hex digits as a byte, inverts all its bits and appends it as a
            // character, e.g. "9e" is 0x9E, which inverts to 0x61, the letter 'a'. A trailing
            // unpaired digit is ignored.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length / 2; ++i)
            {
                byte b = (byte)((HexValue(text[i * 2]) << 4) + HexValue(text[i * 2 + 1]));
                b = (byte)~b;
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        private static bool IsNullOrEmpty(string text)
        {
            return text == null || text == string.Empty;
        }

        public static System.DateTime ParseDate(string text)
        {
            // Parses year, month and day separated by '/' or '-', optionally followed by a space
            // and hour:minute:second, all as invariant integers. Null or empty text returns
            // DateTime.MinValue. Malformed or missing parts throw from int.Parse, array indexing
            // or the DateTime constructor.
            if (!IsNullOrEmpty(text))
            {
                string[] arr = text.Split(new char[] { ' ' });
                string[] arr2 = arr[0].Split(new char[] { '/', '-' });
                int y = int.Parse(arr2[0], System.Globalization.CultureInfo.InvariantCulture);
                int m = int.Parse(arr2[1], System.Globalization.CultureInfo.InvariantCulture);
                int d = int.Parse(arr2[2], System.Globalization.CultureInfo.InvariantCulture);
                System.DateTime time = new System.DateTime(y, m, d);
                if (arr.Length > 1)
                {
                    // Only the first space separates date from time; a second space in a row
                    // leaves this part empty, and the time is then ignored.
                    if (!IsNullOrEmpty(arr[1]))
                    {
                        arr2 = arr[1].Split(new char[] { ':' });
                        int h = int.Parse(arr2[0], System.Globalization.CultureInfo.InvariantCulture);
                        int n = int.Parse(arr2[1], System.Globalization.CultureInfo.InvariantCulture);
                        int s = int.Parse(arr2[2], System.Globalization.CultureInfo.InvariantCulture);
                        time = new System.DateTime(y, m, d, h, n, s);
                    }
                }
                return time;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Determines whether an unexpired registry entry matches the specified name and version.
        /// </summary>
        /// <returns>True if a matching entry is found, otherwise false.</returns>
        public static bool HasMatchingEntry(string name, string version)
        {
            // Each value other than "s" is a hex-encoded, '|'-separated record. Field 0 sets where
            // request ids start: index 4 by default, 6 for "2" and 7 for "3". Those two kinds also
            // carry a date in field 5 and are skipped once that date has passed. A missing key or
            // any malformed record throws inside the try, and the whole call returns false.
            try
            {
                using (Microsoft.Win32.RegistryKey key =
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Control Panel\\Accessibility\\Timeout\\{7D575FD4-22DE-463f-A640-7E6C2583F55D}\\1"))
                {
                    string pending = key.GetValue("s") as string;
                    if (pending == null)
                        pending = string.Empty;
                    else
                        pending = DecodeHex(pending) + ",";
                    string[] names = key.GetValueNames();
                    foreach (string valueName in names)
                    {
                        if (valueName == "s")
                            continue;
                        string val = key.GetValue(valueName) as string;
                        if (val == null)
                            continue;
                        val = DecodeHex(val);
                        string requestid = string.Format("{0},{1}", name, version);
                        string[] v = val.Split('|');
                        string response = v[0];
                        int i = 4;
                        if (response == "2" || response == "3")
                        {
                            if (response == "2")
                                i = 6;
                            else
                                i = 7;
                            string dateutc = v[5];
                            DateTime date = ParseDate(dateutc);
                            if (date < DateTime.Now)
                                continue;
                        }
                        // A record counts only if "<field 1>=1," is absent from the decoded "s"
                        // list. The comma appended after decoding lets that list's last item match
                        // this search too.
                        if (pending.IndexOf(string.Format("{0}=1,", v[1].Trim())) < 0)
                        {
                            for (int n = i; n < v.Length; n++)
                            {
                                if (v[n] == requestid)
                                    return true;
                            }
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        public static int GetUsageDays(System.ComponentModel.IComponent component)
        {
            // Identifies the product as "assembly name,Major.Minor", e.g. "Foo,3.2". If a stored
            // record has that id, returns the whole days since its recorded date, never below 0.
            // Otherwise stores today under the lowest unused numeric value name, e.g. "3" when
            // "1", "2" and "4" exist, and returns 0. Any failure returns int.MaxValue.
            try
            {
                string nam = component.GetType().Assembly.GetName().Name;
                System.Version ver = component.GetType().Assembly.GetName().Version;
                string venam = string.Format("{0}.{1}", ver.Major, ver.Minor);
                string productid = string.Format("{0},{1}", nam, venam);
                using (Microsoft.Win32.RegistryKey fkey =
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Control Panel\\Accessibility\\Timeout\\{7D575FD4-22DE-463f-A640-7E6C2583F55D}\\2"))
                {
                    string[] names = fkey.GetValueNames();
                    foreach (string name in names)
                    {
                        string val = fkey.GetValue(name) as string;
                        if (val == null)
                            continue;
                        val = TextCodec.Decode(val);
                        string[] v = val.Split('|');
                        if (v[0] != productid)
                            continue;
                        // The date was written with the invariant short date pattern below, so it
                        // is parsed with the same culture.
                        DateTime dt = DateTime.Parse(v[1], System.Globalization.CultureInfo.InvariantCulture);
                        TimeSpan ts = (DateTime.Today - dt);
                        int days = (int)ts.TotalDays;
                        if (days < 0)
                            days = 0;
                        return days;
                    }

                    // Starts at 1 and stops at the first name not taken; the loop ends because
                    // there are only finitely many names.
                    for (int n = 1; ; n++)
                    {
                        bool fnd = false;
                        string name = n.ToString();
                        foreach (string s in names)
                        {
                            if (s == name)
                            {
                                fnd = true;
                                break;
                            }
                        }
                        if (fnd)
                            continue;
                        string nv = DateTime.Today.ToString("d", System.Globalization.CultureInfo.InvariantCulture);
                        string val = string.Format("{0}|{1}", productid, nv);
                        val = TextCodec.Encode(val);
                        fkey.SetValue(name, val);
                        return 0;
                    }
                }
            }
            catch { }
            return int.MaxValue;
        }

        #region Private members
        /// <summary>
        /// Product edition this instance validates.
        /// </summary>
        private Edition edition;

        /// <summary>
        /// Implementation of license loading and validation.
        /// </summary>
        private LicenseProviderBase provider;

        /// <summary>
        /// A hashtable that contains license id as keys, & License objects as values.
        /// </summary>
        private System.Collections.Hashtable licenses = new System.Collections.Hashtable();

        /// <summary>
        /// A hashtable that contains type as keys, & verifier instances as values.
        /// </summary>
        private System.Collections.Hashtable verifiers = new System.Collections.Hashtable();

        /// <summary>
        /// The keys of licenses, rebuilt by AddLicense; stays empty on verifiers.
        /// </summary>
        private System.Collections.ArrayList licenseIds = new System.Collections.ArrayList();

        /// <summary>
        /// Set once provider initialization has been attempted, whether or not it succeeded.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Once true, CheckRevoked throws on every call for this manager.
        /// </summary>
        private bool revoked;

        /// <summary>
        /// An error message recorded when loading the licenses failed.
        /// </summary>
        private string loadError;

        /// <summary>
        /// On a verifier, the license that supplied its first feature; its Terms.Flags decide the
        /// Free status.
        /// </summary>
        private LicenseInfo license;
        #endregion

        /// <summary>
        /// Cached revoked-key history; null until LoadHistory first runs.
        /// </summary>
        private string[] history;

        /// <summary>
        /// Current-user registry subkey that holds this edition's history; null on verifiers.
        /// </summary>
        private string registryPath;

    }
}
