// Stand-in for the vendor framework's licence check (SOLROTIA.FrameWork.Common.License). The
// key algorithm is not available, so no key can be proven real: CheckLicenseKey refuses every
// key, and the program stays in its unregistered mode.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SOLROTIA.FrameWork.Common
{
    public class License
    {
        public License(string applicationId, string key1, string sn)
        {
            ApplicationId = applicationId;
            Key1 = key1;
            Sn = sn ?? "";
        }

        public string ApplicationId { get; set; }
        public string Key1 { get; }

        /// <summary>The serial number; registration sets the one the user typed.</summary>
        public string Sn { get; set; }

        /// <summary>True only when a check replaced the serial number; never, as no check passes.</summary>
        public bool SnUpdated { get; private set; }

        /// <summary>Refuses: without the vendor's key algorithm no serial number is valid.</summary>
        public bool CheckLicenseKey()
        {
            return false;
        }

        /// <summary>This computer's key, shown to the user to ask for a serial number.</summary>
        public static string GetKey1ForComputer(bool includeUser)
        {
            var text = Environment.MachineName + (includeUser ? "|" + Environment.UserName : "");
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
        }
    }

    /// <summary>Helpers of the vendor framework.</summary>
    public static class Tools
    {
        /// <summary>The document manager key for a file version, from the licensee's salt.</summary>
        public static string GetDokumentManagerKey(int fileVersion, string salt)
        {
            return salt + ":" + fileVersion;
        }
    }
}
