using System;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
    /// <summary>Class to derive master key.</summary>
    /// <remarks>
    /// The derivation of the master key is done with a static salt in UTF-8 and the provided password. The derivation of the master key follows NIST SP 800-132.
    /// </remarks>
    public static class MasterKey
    {
        /// <summary>Maximum iterations.</summary>
        private const int _iterations = 314159;

        /// <summary>Master key length in bits.</summary>
        private const int _masterKeyLengthInBits = 256;

        /// <summary>Master key length in bytes.</summary>
        private const int _masterKeyLengthInBytes = 32;

        /// <summary>Salt.</summary>
        private const string _salt = "DEVICE-MK";

        /// <summary>Derives the master key for device.</summary>
        /// <param name="password">The password - display key of the device to process.</param>
        /// <returns>Derived master key.</returns>
        /// <exception cref="ArgumentNullException">Thrown when some of the parameters is <c>null</c>.</exception>
        public static byte[] Derive(SecureString password)
        {
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            var salt = Encoding.UTF8.GetBytes(_salt);
            
            using (var derivation = new Rfc2898DeriveBytes(new NetworkCredential("", password).Password, salt, _iterations, HashAlgorithmName.SHA256))
            {
                return derivation.GetBytes(_masterKeyLengthInBytes);
            }
        }
    }
}
