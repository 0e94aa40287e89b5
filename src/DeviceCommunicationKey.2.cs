using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
    /// <summary>Class to derive DCK.</summary>
    /// <remarks>
    /// The derivation of the DCK follows NIST SP 800-132.
    /// </remarks>
    public static class DeviceCommunicationKey
    {
        /// <summary>Maximum iterations.</summary>
        private const int _iterations = 1000;

        /// <summary>Length of DCK key in bits.</summary>
        private const int _dckKeyLengthInBits = 256;

        /// <summary>Length of DCK key in bytes.</summary>
        private const int _dckKeyLengthInBytes = 32;

        /// <summary>Length of master key in bits.</summary>
        private const int _masterKeyLengthInBits = 256;

        /// <summary>Length of master key in bytes.</summary>
        private const int _masterKeyLengthInBytes = 32;

        /// <summary>Derives new key DCK - Device Communication Key for device.</summary>
        /// <param name="masterKey">The master key of the device to process.</param>
        /// <param name="macAddress">MAC address (of the main board) of the device to process.</param>
        /// <param name="serialNumber">Serial number of the device to process.</param>
        /// <returns>The derived Device Communication Key (DCK).</returns>
        /// <exception cref="ArgumentNullException">Thrown when some of the parameters is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Thrown when the length of master key is invalid.</exception>
        public static byte[] Derive(byte[] masterKey, PhysicalAddress macAddress, string serialNumber)
        {
            if (masterKey == null)
            {
                throw new ArgumentNullException(nameof(masterKey));
            }

            if (masterKey.Length != _masterKeyLengthInBytes)
            {
                throw new ArgumentException("Unexpected master key length.", nameof(masterKey));
            }

            if (macAddress == null)
            {
                throw new ArgumentNullException(nameof(macAddress));
            }

            if (serialNumber == null)
            {
                throw new ArgumentNullException(nameof(serialNumber));
            }

            var dckSalt = SaltHandling.GetSalt(macAddress, serialNumber);

            using (var derivation = new Rfc2898DeriveBytes(masterKey, dckSalt, _iterations, HashAlgorithmName.SHA256))
            {
                return derivation.GetBytes(_dckKeyLengthInBytes);
            }
        }
    }
}
