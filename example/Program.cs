/*
 * Example program: runs every job of the library once on the inputs given on the command line
 * and prints one labelled line each.
 */
using System;
using System.Net.NetworkInformation;
using System.Security;

namespace Ixdalin.Security.SmartSec.KeyHandling.Example
{
	/// <summary>
	/// Entry point of the example program.
	/// </summary>
	public static class Program
	{
		#region +  Methods  +
		/// <summary>
		/// Usage: example &lt;password&gt; &lt;MAC address&gt; &lt;serial number&gt; &lt;display key&gt;
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.WriteLine("usage: example <password> <MAC address> <serial number> <display key>");
				return 1;
			}

			try
			{
				var mac = PhysicalAddress.Parse(args[1]);
				var assessment = PasswordAssessor.AssessPassword(args[0]);
				Console.WriteLine($"Password strength: {assessment.StrengthLevel} ({assessment.EntropyInBits} bits)");

				var password = new SecureString();
				foreach (var c in args[0])
				{
					password.AppendChar(c);
				}

				var masterKey = MasterKey.Derive(password);
				Console.WriteLine($"Master key: {Convert.ToHexString(masterKey)}");
				Console.WriteLine($"Device communication key: {Convert.ToHexString(DeviceCommunicationKey.Derive(masterKey, mac, args[2]))}");
				Console.WriteLine($"Fixed key: {Convert.ToHexString(FixedKey.DeriveKey(mac, args[2]))}");
				Console.WriteLine($"Chip-level key: {Convert.ToHexString(CustomKey.DeriveKey(args[0], mac, args[2]).Key)}");

				var conversion = DisplayKey.DeriveKey(args[3]);
				var key = conversion.Result ? Convert.ToHexString(conversion.Key) : "none";
				Console.WriteLine($"Display key: Result {conversion.Result}, invalid sections [{string.Join(", ", conversion.InvalidSections)}], key {key}");
				return 0;
			}
			catch (ArgumentException e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
		}
		#endregion
	}
}
