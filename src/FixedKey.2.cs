using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
    /// <summary>Class containing the functionality to derive a fixed key</summary>
    public static class FixedKey
    {
        /// <summary>Length of the resulting key</summary>
        private const int _keylength = 16;

        /// <summary>Derives the device communication secret.</summary>
        /// <param name="macAddress">Deviced MAC address.</param>
        /// <param name="serialNumber">Deviced serial number.</param>
        /// <returns>Returns derivation key.</returns>
        public static byte[] DeriveKey(PhysicalAddress macAddress, string serialNumber)
        {
            return DeriveKey(Encoding.UTF8.GetString(SaltHandling.GetDcs(macAddress, serialNumber)));
        }

        /// <summary>Derives the device communication secret.</summary>
        /// <param name="dcs">DCS.</param>
        /// <returns>Returns derivation key.</returns>
        private static byte[] DeriveKey(string dcs)
        {
            byte[] hash;

            using (var sha = SHA256.Create())
            {
                // Convert the input string to a byte array and compute the hash.
                var data = Encoding.UTF8.GetBytes(dcs);

                hash = sha.ComputeHash(data);
            }

            return hash.Take(_keylength).ToArray();
        }
    }
}
