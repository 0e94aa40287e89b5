/*
 * Tests of the library's public calls. Expected key bytes are the known answers computed with
 * Python's hashlib and the display key layout, not with this library.
 */
using System;
using System.Net.NetworkInformation;
using System.Security;
using Xunit;

namespace Ixdalin.Security.SmartSec.KeyHandling.Tests
{
	/// <summary>
	/// Tests every job of the library through its public call.
	/// </summary>
	public class KeyHandlingTests
	{
		#region +  Fields  +
		/// <summary>
		/// The valid display key that every decoding test starts from. It has 27 symbols, so index
		/// 26 in the parity cases is its last symbol.
		/// </summary>
		private const string _displayKey = "AJEEU3SJ9XU3QHEGV9L7Q36Q57D";
		/// <summary>
		/// Expected master key for the password "secret", 32 bytes as hex. The device communication
		/// tests parse this constant as their master key input, so they do not depend on
		/// MasterKey.Derive at run time.
		/// </summary>
		private const string _masterKey = "3657FE3C5027B5173C55A21CB14F9D50F705914015A18C762B53529F351609FB";
		/// <summary>
		/// Expected fixed key for _mac and serial "ab12". Both serial cases below must produce it.
		/// </summary>
		private const string _fixedKey = "89AF7BE114A432AD13590D7D7B0030B2";
		private static readonly PhysicalAddress _mac = PhysicalAddress.Parse("00-11-22-AA-BB-CC");
		#endregion


		#region +  Methods  +
		/// <summary>
		/// The second case is the first key in lower case, with a hyphen after every four symbols.
		/// For it to pass, case and separators must not affect decoding.
		/// </summary>
		[Theory]
		[InlineData(_displayKey)]
		[InlineData("ajee-u3sj-9xu3-qheg-v9l7-q36q-57d")]
		public void DisplayKey_DecodesKnownKeyAfterAutoCorrection(string displayKey)
		{
			var result = DisplayKey.DeriveKey(displayKey);

			Assert.True(result.Result);
			Assert.Empty(result.InvalidSections);
			Assert.Equal("00112233445566778899AABBCCDDEEFF", Convert.ToHexString(result.Key));
		}

		/// <summary>
		/// One bit changed in a data symbol of each segment, or in a parity flag of the last check
		/// symbol, makes only that section invalid.
		/// </summary>
		[Theory]
		[InlineData(0, 'B', 1)]
		[InlineData(4, 'V', 2)]
		[InlineData(9, 'W', 3)]
		[InlineData(13, 'G', 4)]
		[InlineData(18, 'M', 5)]
		[InlineData(22, '7', 6)]
		[InlineData(26, 'M', 5)]
		[InlineData(26, 'V', 6)]
		public void DisplayKey_ReportsTheSectionWhoseParityFails(int index, char symbol, int section)
		{
			// Starts from the valid key and replaces one symbol, so any failure comes from that
			// single change. For example, index 0 changed from 'A' to 'B' must fail section 1
			// only.
			var symbols = _displayKey.ToCharArray();
			symbols[index] = symbol;

			var result = DisplayKey.DeriveKey(new string(symbols));

			Assert.False(result.Result);
			// Section numbers are one-based, 1 to 6. Exactly one is expected here.
			Assert.Equal(new[] { section }, result.InvalidSections);
			// No key is expected whenever Result is false.
			Assert.Null(result.Key);
		}

		/// <summary>
		/// The first case changes only the final symbol, to a value none of the parity cases use.
		/// The second drops that symbol, leaving 26. Neither failure is tied to one section, so all
		/// six are expected.
		/// </summary>
		[Theory]
		[InlineData("AJEEU3SJ9XU3QHEGV9L7Q36Q57E")]
		[InlineData("AJEEU3SJ9XU3QHEGV9L7Q36Q57")]
		public void DisplayKey_FailingKeyCheckOrWrongLengthMarksAllSectionsInvalid(string displayKey)
		{
			var result = DisplayKey.DeriveKey(displayKey);

			Assert.False(result.Result);
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, result.InvalidSections);
			Assert.Null(result.Key);
		}

		[Fact]
		public void MasterKey_DerivesKnownKey()
		{
			var password = new SecureString();
			// MasterKey.Derive takes a SecureString, so the password is copied into one character
			// by character, as the example program does.
			foreach (var c in "secret")
			{
				password.AppendChar(c);
			}

			Assert.Equal(_masterKey, Convert.ToHexString(MasterKey.Derive(password)));
		}

		[Fact]
		public void DeviceCommunicationKey_DerivesKnownKey()
		{
			var key = DeviceCommunicationKey.Derive(Convert.FromHexString(_masterKey), _mac, "ab12");

			Assert.Equal("FFC8A49F38E4D0E2D3BA8A7C3D3F794C2F3636AE881F20D6D063108B3D015C9C", Convert.ToHexString(key));
		}

		[Fact]
		public void DeviceCommunicationKey_RejectsWrongMasterKeyLengthAndMissingArguments()
		{
			var masterKey = Convert.FromHexString(_masterKey);

			// A 31-byte key is one short of the 32 bytes that _masterKey parses to. Assert.Throws
			// matches the exact type, so this case expects ArgumentException itself and not
			// ArgumentNullException.
			Assert.Throws<ArgumentException>(() => DeviceCommunicationKey.Derive(new byte[31], _mac, "ab12"));
			Assert.Throws<ArgumentNullException>(() => DeviceCommunicationKey.Derive(null!, _mac, "ab12"));
			Assert.Throws<ArgumentNullException>(() => DeviceCommunicationKey.Derive(masterKey, null!, "ab12"));
			Assert.Throws<ArgumentNullException>(() => DeviceCommunicationKey.Derive(masterKey, _mac, null!));
			// An empty serial number is expected to be rejected like a null one, with
			// ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => DeviceCommunicationKey.Derive(masterKey, _mac, string.Empty));
		}

		/// <summary>
		/// The second case adds spaces and upper-cases the serial, yet must give the same key as
		/// "ab12".
		/// </summary>
		[Theory]
		[InlineData("ab12")]
		[InlineData(" AB12 ")]
		public void FixedKey_DerivesKnownKeyFromUpperCasedTrimmedSerial(string serialNumber)
		{
			// The expected key is compared as upper-case hex from Convert.ToHexString.
			Assert.Equal(_fixedKey, Convert.ToHexString(FixedKey.DeriveKey(_mac, serialNumber)));
		}

		[Fact]
		public void FixedKey_RejectsMissingArguments()
		{
			Assert.Throws<ArgumentNullException>(() => FixedKey.DeriveKey(null!, "ab12"));
			// As with the device communication key, an empty serial number must throw
			// ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => FixedKey.DeriveKey(_mac, string.Empty));
		}

#pragma warning disable CS0618 // CustomKey is deprecated but still public.
		[Fact]
		public void CustomKey_DerivesKnownKey()
		{
			// Uses the same MAC and serial number as the fixed key test, with "secret" as the
			// password.
			var result = CustomKey.DeriveKey("secret", _mac, "ab12");

			Assert.True(result.Result);
			Assert.Equal("030C726691D851135C4B279061556DE2", Convert.ToHexString(result.Key));

			// A failed KeyResult lists the one-based numbers of the sections marked not valid.
			Assert.Equal([2], new KeyResult(false, [true, false, true]).InvalidSections);
		}

		[Fact]
		public void CustomKey_RejectsNullOrEmptyPassword()
		{
			Assert.Throws<ArgumentNullException>(() => CustomKey.DeriveKey(null!, _mac, "ab12"));
			// An empty password is expected to throw, like null.
			Assert.Throws<ArgumentNullException>(() => CustomKey.DeriveKey(string.Empty, _mac, "ab12"));
		}
#pragma warning restore CS0618

		/// <summary>
		/// Each password lies well inside its band: zxcvbn rates it at about the given bits.
		/// </summary>
		[Theory]
		[InlineData("secret", 6, PasswordStrengthLevel.VeryWeak)]
		[InlineData("kX9#mQ2vL", 59, PasswordStrengthLevel.Weak)]
		[InlineData("kX9#mQ2vL7p", 72, PasswordStrengthLevel.Moderate)]
		[InlineData("kX9#mQ2vL7pZ4w", 92, PasswordStrengthLevel.Strong)]
		[InlineData("kX9#mQ2vL7pZ4wR8tY3eN6bH", 158, PasswordStrengthLevel.VeryStrong)]
		public void PasswordAssessor_SortsEntropyIntoBands(string password, int bits, PasswordStrengthLevel level)
		{
			var assessment = PasswordAssessor.AssessPassword(password);

			// The entropy must match the given whole number of bits exactly, not just fall in the
			// right band.
			Assert.Equal(bits, assessment.EntropyInBits);
			Assert.Equal(level, assessment.StrengthLevel);
		}

		[Fact]
		public void PasswordAssessor_RatesEmptyAsVeryWeakAndRejectsNull()
		{
			// An empty password is assessed rather than rejected, unlike null below.
			var assessment = PasswordAssessor.AssessPassword(string.Empty);

			Assert.Equal(PasswordStrengthLevel.VeryWeak, assessment.StrengthLevel);
			Assert.Equal(0, assessment.EntropyInBits);
			Assert.Throws<ArgumentNullException>(() => PasswordAssessor.AssessPassword(null!));
		}

		[Fact]
		public void NullOrEmptyPasswordAndDisplayKeyThrow()
		{
			Assert.Throws<ArgumentNullException>(() => MasterKey.Derive(null!));
			Assert.Throws<ArgumentNullException>(() => DisplayKey.DeriveKey(null!));
			// An empty display key is rejected with ArgumentNullException, the same as null.
			Assert.Throws<ArgumentNullException>(() => DisplayKey.DeriveKey(string.Empty));
		}
		#endregion
	}
}
