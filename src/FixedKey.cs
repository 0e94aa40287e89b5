/*
 * Derives a 16-byte key with no salt and no iterations. The DCS string from SaltHandling.GetDcs is
 * UTF-8 encoded and hashed once with SHA-256, and the first 16 of the 32 hash bytes are kept. The
 * same MAC and serial therefore always give the same key.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
	/// <summary>
	/// Derives a fixed key from a MAC address and a serial number
	/// </summary>
	public static class FixedKey
	{
		#region +  Fields  +
		private const int _keylength = 16;
		#endregion


		#region +  Methods  +
		/// <summary>
		/// Derives a 16B fixed PPK without salts.
		/// </summary>
		/// <param name="macAddress"></param>
		/// <param name="serialNumber"></param>
		/// <returns></returns>
		public static byte[] DeriveKey(System.Net.NetworkInformation.PhysicalAddress macAddress, string serialNumber)
		{
			// The argument checks happen in GetDcs, which throws ArgumentNullException for a null
			// MAC or a null or empty serial.
			return DeriveKey(System.Text.Encoding.UTF8.GetString(SaltHandling.GetDcs(macAddress, serialNumber)));
		}

		private static byte[] DeriveKey(string dcs)
		{
			using (SHA256 sha256Hash = SHA256.Create())
			{
				var dcsBytes = System.Text.Encoding.UTF8.GetBytes(dcs);

				// Convert the input string to a byte array and compute the hash.
				var data = sha256Hash.ComputeHash(dcsBytes);

				// Return the first 16 bytes as key
				return data.Take(_keylength).ToArray();
			}
		}
		#endregion
	}
}
