using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
    /// <summary>Class to handle salt for DCK.</summary>
    /// <remarks>
    /// The salt is a static UTF-8 prefix followed by the derivation credential string of the device.
    /// </remarks>
    internal static class SaltHandling
    {
        /// <summary>Return salt required for DCK.</summary>
        /// <param name="macAddress">MAC address of the device.</param>
        /// <param name="serialNumber">Serial number of the device.</param>
        /// <returns>Return salt for DCK.</returns>
        public static byte[] GetSalt(PhysicalAddress macAddress, string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new ArgumentNullException(nameof(serialNumber));
            }

            if (macAddress == null || macAddress == null)
            {
                throw new ArgumentNullException(nameof(macAddress));
            }

            var dcs = GetDcs(macAddress, serialNumber);

            return Encoding.UTF8.GetBytes("KEY-").Concat(dcs).ToArray();
        }

        /// <summary>Retrieves the derivation credential string.</summary>
        /// <param name="macAddress">MAC address of the device.</param>
        /// <param name="serialNumber">Serial number of the device.</param>
        /// <returns>DCS string.</returns>
        public static byte[] GetDcs(PhysicalAddress macAddress, string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new ArgumentNullException(nameof(serialNumber));
            }

            if (macAddress == null || macAddress == null)
            {
                throw new ArgumentNullException(nameof(macAddress));
            }

            var builder = new StringBuilder("M");

            builder.Append(macAddress);
            builder.Append("S");
            builder.Append(serialNumber.ToUpper().Trim());

            return Encoding.UTF8.GetBytes(builder.ToString());
        }
    }
}
