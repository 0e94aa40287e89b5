/*
 * Stretches a password into a 32-byte master key using PBKDF2-HMAC-SHA256 with 314159 iterations
 * and the fixed salt 'DEVICE-MK'. Because the salt is constant, equal passwords always give equal
 * master keys. DeviceCommunicationKey.Derive takes this key as its required 32-byte input.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
	/// <summary>
	/// Contains helper methods which provide the Master Key needed to sign JWT token with user roles on CMS.
	/// </summary>
	public static class MasterKey
	{
		#region +  Fields  +
		private const int _iterations = 314159; // number of iterations of the PBKDF2 function
		private const int _masterKeyLengthInBits = 256;
		private const int _masterKeyLengthInBytes = _masterKeyLengthInBits / 8;
		private const string _salt = "DEVICE-MK";
		#endregion


		#region +  Methods  +
		/// <summary>
		/// Needed by SSM: Derives the MK out of a given password.
		/// </summary>
		/// <param name="password">an UNLOCKED secure string containing the clear text of the password.</param>
		/// <returns>The derived key for DCK derivation.</returns>
		/// <exception cref="ArgumentNullException">password</exception>
		public static byte[] Derive(SecureString password)
		{
			if (password == null)
			{
				throw new ArgumentNullException(nameof(password));
			}

			// NetworkCredential reads the SecureString back as a plain string, which is the
			// password form Rfc2898DeriveBytes accepts here.
			var clearTextPassword = new System.Net.NetworkCredential(string.Empty, password).Password;
			var mkSaltBytes = Encoding.UTF8.GetBytes(_salt);

			// Rfc2898DeriveBytes encodes the string password as UTF-8 before the iterations run.
			using (var deriveBytes = new Rfc2898DeriveBytes(clearTextPassword, mkSaltBytes, _iterations, HashAlgorithmName.SHA256))
			{
				return deriveBytes.GetBytes(_masterKeyLengthInBytes);
			}
		}
		#endregion
	}
}
