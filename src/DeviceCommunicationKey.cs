/*
 * Turns a 32-byte master key into a 32-byte device communication key using PBKDF2 with HMAC-SHA256
 * and 1000 iterations. The salt comes from SaltHandling.GetSalt and is built from the device's MAC
 * address and serial number. The result is deterministic: the same key, MAC and serial always give
 * the same bytes, and a change to the MAC or serial changes the salt and so the key.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
	/// <summary>
	/// Contains helper methods which provide the device communication key (DCK) needed to authenticate with VSMs.
	/// </summary>
	public static class DeviceCommunicationKey
	{
		#region +  Fields  +
		private const int _iterations = 1000; // number of iterations of the PBKDF2 function
		private const int _dckKeyLengthInBits = 256;
		private const int _dckKeyLengthInBytes = _dckKeyLengthInBits / 8;
		private const int _masterKeyLengthInBits = 256;
		private const int _masterKeyLengthInBytes = _masterKeyLengthInBits / 8;
		#endregion


		#region +  Methods  +
		/// <summary>
		/// Needed by SSM: Derives the DCK out of a given Master Key.
		/// </summary>
		/// <param name="masterKey">The master key.</param>
		/// <param name="macAddress">The MAC address.</param>
		/// <param name="serialNumber">The serial number.</param>
		/// <returns>The derived key for device authentication.</returns>
		/// <exception cref="System.ArgumentNullException">serialNumber</exception>
		/// <exception cref="ArgumentException">Thrown when the master key has an unexpected length.</exception>
		public static byte[] Derive(byte[] masterKey, PhysicalAddress macAddress, string serialNumber)
		{
			if (masterKey == null)
			{
				throw new ArgumentNullException(nameof(masterKey));
			}

			// Exactly 32 bytes are required, the length MasterKey.Derive returns, and any other
			// length is rejected rather than padded.
			if (masterKey.Length != _masterKeyLengthInBytes)
			{
				throw new ArgumentException("Unexpected master key length.", nameof(masterKey));
			}

			if (macAddress == null)
			{
				throw new ArgumentNullException(nameof(macAddress));
			}

			// Only null is checked here; an empty serial passes this check but is then rejected by
			// GetSalt with ArgumentNullException.
			if (serialNumber == null)
			{
				throw new ArgumentNullException(nameof(serialNumber));
			}

			byte[] salt = SaltHandling.GetSalt(macAddress, serialNumber);

			using (var deriveBytes = new Rfc2898DeriveBytes(masterKey, salt, _iterations, HashAlgorithmName.SHA256))
			{
				return deriveBytes.GetBytes(_dckKeyLengthInBytes);
			}
		}
		#endregion
	}
}
