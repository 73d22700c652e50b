/*
 * Supplies license registration helpers: random key generation, the running assembly's version and
 * the release date derived from it, and registration of license text with an edition's manager.
 * RegisterLicense accepts raw license XML or encoded text, rejects licenses whose terms predate
 * the build, and hands the rest to LicenseManager.AddLicense. Other helpers compare version
 * strings by their integer part and run a checker type found in a loaded assembly.
 */
using System;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;


namespace Host.Internal
{
    /// <exclude/>
    /// <summary>
    /// Helper class to support license registration.
    /// </summary>
    internal class LicenseUtil
    {
        public static string GenerateKey()
        {
            // Builds 25 characters in five groups of five joined by '-'. The first is always a
            // letter, since e % 26 + 10 falls in 10–35, e.g. 37 gives 21, the letter 'L'. The rest
            // are digits or uppercase letters.
            var r = new StringBuilder();
            for (int n=0;n<25;n++)
            {
                if (n % 5 == 0 && n>0)
                    r.Append('-');
                int e = NextRandom();
                if (n==0)
                    e = e % 26 + 10;
                else
                    e = e % 36;
                if (e < 10)
                    e = '0' + e;
                else
                    e = 'A' + (e - 10);
                r.Append((char)e);
            }
            return r.ToString();
        }

        private static int NextRandom()
        {
            // Masks off the sign bit so the value is never negative and the modulo steps in
            // GenerateKey stay in range.
            byte[] buffer = new byte[4];
            random.GetBytes(buffer);
            return BitConverter.ToInt32(buffer, 0) & int.MaxValue;
        }

        /// <summary>
        /// Get the version of the current assembly.
        /// </summary>
        internal static Version GetVersion()
        {
            System.Reflection.Assembly asm = typeof(LicenseUtil).Assembly;
            return asm.GetName().Version;
        }

        /// <summary>
        /// Get the release date encoded in the current assembly version.
        /// </summary>
        private static DateTime GetReleaseDate()
        {
            // Counts from the start of the year 2000 + Major, to day Minor * 100 + Build - 50;
            // e.g. version 23.1.70 gives day 120 of that year.
            Version ver = GetVersion();
            DateTime d = new DateTime(ver.Major + 2000, 1, 1);
            int n = ver.Minor * 100 + ver.Build - 50;
            d = d.AddDays(n - 1);
            return d;
        }

        /// <summary>
        /// Adds a license.
        /// </summary>
        /// <param name="edition">The product edition the license applies to.</param>
        /// <param name="license">Contents of a license or an encoded license key.</param>
        public static void RegisterLicense(Edition edition, string license)
        {
            // Blank input returns without registering.
            license = license.Trim();
            if (string.IsNullOrEmpty(license))
                return;

            string red = null;
            try
            {
                string text = license.Trim();
                // Text without "<license>" is treated as encoded and is decoded first.
                if (text.IndexOf("<license>") < 0)
                    text = TextCodec.Decode(text);
                var info = LicenseInfo.LoadFromXml(text);
                if (info == null)
                    throw new Exception();
                LicenseManager ose = LicenseManager.GetForEdition(edition);
                if (info.Terms != null)
                {
                    if (IsOutdated(info.Terms))
                    {
                        red = ose.GetInvalidLicenseMessage(info.LicenseId);
                        throw new Exception();
                    }
                }
                ose.AddLicense(info, false);
            }
            catch
            {
                // Every failure is replaced by one of two messages, including an unknown edition,
                // unreadable data or a revocation raised by AddLicense. An outdated license gets
                // the message naming its id; anything else gets the generic invalid-data message.
                if (red != null)
                    throw new Exception(red);
                else
                    throw new Exception("License data provided by AddLicense is invalid.");
            }
        }

        private static bool IsOutdated(LicenseTerms terms)
        {
            // Uses the release date moved back two days. A license is outdated when the build's
            // major version exceeds the terms' version and that date is after ValidUntil. One
            // further rule applies the same date comparison to one specific terms version and
            // release year.
            DateTime dt = GetReleaseDate();
            dt = dt.AddDays(-2);
            float num = GetVersion().Major;
            if (num > terms.Version)
            {
                if (dt > terms.ValidUntil)
                    return true;
            }

            if (terms.Version == 22 && dt.Year == 2022)
            {
                if (dt > terms.ValidUntil)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Determine if two file format version strings equal.
        /// </summary>
        public static bool VersionsMatch(string version1, string version2)
        {
            // Compares only the integer parts of two invariant-culture numbers, e.g. "3.2" and
            // "3.9" match but "3.9" and "4.0" do not. Text that fails to parse never matches.
            float x = 0.0f;
            float y = 0.0f;
            if (float.TryParse(version1, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x))
            {
                if (float.TryParse(version2, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
                {
                    if ((int)x == (int)y)
                        return true;
                }
            }
            return false;
        }

        public static bool TryRunChecker(string assemblyName, System.Type checkerType)
        {
            // Finds the loaded assembly whose name equals assemblyName, case-sensitively, and
            // creates the first of its types assignable to checkerType, returning that object's
            // dsgy() result. The type needs a public parameterless constructor and must implement
            // ICheckRunner, or an exception propagates. Returns false when no such assembly or
            // type is loaded.
            System.Reflection.Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            foreach (System.Reflection.Assembly asm in asms)
            {
                System.Reflection.AssemblyName an = asm.GetName();
                if (string.Compare(an.Name, assemblyName) == 0)
                {
                    System.Type[] arr = asm.GetTypes();
                    foreach (System.Type t in arr)
                    {
                        if (checkerType.IsAssignableFrom(t) == false)
                            continue;
                        object obj = System.Activator.CreateInstance(t);
                        ICheckRunner runner = (ICheckRunner)obj;
                        return runner.dsgy();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// One generator shared by all NextRandom calls.
        /// </summary>
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

    }
}
