// Stands in for the MatriX XMPP library's licence check (Matrix.License.LicenseManager). The real
// library needs a paid licence key; this project has none, so the stand-in refuses every key and
// XmppClient.Open reports that refusal instead of logging in.
using System;

namespace Matrix.License
{
    public static class LicenseManager
    {
        private static string s_License;

        public static void SetLicense(string license)
        {
            s_License = license;
        }

        /// <summary>
        /// The refusal of the key set (or of no key): there is no valid licence for this build.
        /// </summary>
        internal static Exception Refusal()
        {
            return new InvalidOperationException(string.IsNullOrEmpty(s_License)
                ? "MatriX: no licence key set"
                : "MatriX: the licence key is not valid");
        }
    }
}
