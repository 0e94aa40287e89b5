/*
 * Builds the device string DCS from a MAC address and a serial number, and builds the PBKDF2 salt
 * by putting 'KEY-' in front of it. Both methods reject a null MAC, or a null or empty serial,
 * with ArgumentNullException. GetSalt reuses GetDcs, so the salt always contains exactly the DCS
 * bytes.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
	/// <summary>
	/// Contains various methods around the handling of salts
	/// </summary>
	internal static class SaltHandling
	{
		#region  Methods  
		/// <summary>
		/// Returns the salt in the most common format.
		/// </summary>
		/// <param name="macAddress">The MAC address.</param>
		/// <param name="serialNumber">The serial number.</param>
		/// <returns>The corresponding salt.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// serialNumber
		/// or
		/// macAddress
		/// </exception>
		public static byte[] GetSalt(PhysicalAddress macAddress, string serialNumber)
		{
			if (string.IsNullOrEmpty(serialNumber))
			{
				throw new ArgumentNullException(nameof(serialNumber));
			}

			if (macAddress == null)
			{
				throw new ArgumentNullException(nameof(macAddress));
			}

			var dcs = GetDcs(macAddress, serialNumber);
			// For example, the DCS 'M001122AABBCCSAB12' gives the salt bytes of
			// 'KEY-M001122AABBCCSAB12'.
			return Encoding.UTF8.GetBytes("KEY-").Concat(dcs).ToArray();
		}

		/// <summary>
		/// Returns the DCS.
		/// </summary>
		/// <param name="macAddress">The MAC address.</param>
		/// <param name="serialNumber">The serial number.</param>
		/// <returns>The corresponding DCS.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// serialNumber
		/// or
		/// macAddress
		/// </exception>
		public static byte[] GetDcs(PhysicalAddress macAddress, string serialNumber)
		{
			if (string.IsNullOrEmpty(serialNumber))
			{
				throw new ArgumentNullException(nameof(serialNumber));
			}

			if (macAddress == null)
			{
				throw new ArgumentNullException(nameof(macAddress));
			}

			var dcs = new StringBuilder("M");
			// PhysicalAddress formats as uppercase hex with no separators, so 00-11-22-AA-BB-CC
			// appends '001122AABBCC'.
			dcs.Append(macAddress);
			dcs.Append('S');
			// Upper-casing and trimming make ' ab12 ' and 'AB12' yield the same DCS and so the
			// same keys. Trimming happens after the empty check, so a serial of only spaces still
			// passes.
			dcs.Append(serialNumber.ToUpperInvariant().Trim());

			return Encoding.UTF8.GetBytes(dcs.ToString());
		}
		#endregion
	}
}
