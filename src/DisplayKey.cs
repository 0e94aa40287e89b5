/*
 * Decodes a 27-symbol display key into a 16-byte provisioning key and checks it with parity bits.
 * DeriveKey first normalises the text with AutoCorrectSymbols and rejects any length other than
 * 27. ExtractBitArraysOutOfString then maps each symbol to a 5-bit value, filling 128 key bits and
 * seven parity flags. CheckParity compares each flag with the odd parity of its bit range, and
 * DisplayKeyConversionResult turns the outcome into 1-based invalid section numbers, keeping the
 * key bytes only on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
	/// <summary>
	/// Allows to verify the string representation of provisioning key and converts it to byte array representation
	/// </summary>
	public static class DisplayKey
	{
		#region +  Fields  +
		/// <summary>
		/// Each of the 32 symbols stands for its index as a 5-bit value, so 'A' is 0, 'J' is 8 and
		/// '9' is 31.
		/// </summary>
		public const string AllowedSymbols = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		public const int ExpectedKeyLength = 27;
		private static readonly IDictionary<char, int> _symbolToValueMap = AllowedSymbols.ToDictionary(c => c, c => AllowedSymbols.IndexOf(c));
		/// <summary>
		/// All-false flags for the six segments, used whenever every section must be reported
		/// invalid.
		/// </summary>
		private static readonly bool[] _noSegmentValid = new bool[6];
		#endregion


		#region +  Methods  +
		/// <summary>
		/// Derives the provisioning key out of its display key representation.
		/// </summary>
		/// <param name="displayKey">The display key.</param>
		/// <returns>The key conversion result</returns>
		/// <exception cref="ArgumentNullException">Cannot derive a key out of a null reference. - displayKey</exception>
		public static DisplayKeyConversionResult DeriveKey(string displayKey)
		{
			if (string.IsNullOrEmpty(displayKey))
			{
				throw new ArgumentNullException(nameof(displayKey));
			}

			// Correction runs before the length check, so separators may be typed freely; for
			// example, 'abcd-efgh' becomes 'ABCDEFGH', which counts as 8 symbols.
			displayKey = AutoCorrectSymbols(displayKey);
			bool[] validSegments = { false, false, false, false, false, false };
			Array.Copy(_noSegmentValid, validSegments, validSegments.Length);

			if (displayKey.Length != ExpectedKeyLength)
			{
				return new DisplayKeyConversionResult(false, _noSegmentValid);
			}

			if (!ExtractBitArraysOutOfString(displayKey, out bool[] paritySetInBitArray, out BitArray keyBits))
			{
				return new DisplayKeyConversionResult(false, _noSegmentValid);
			}

			// 128 bits fill 16 bytes, and BitArray.CopyTo puts bit 0 into the lowest bit of byte
			// 0.
			var keyBytes = new byte[keyBits.Length / 8];
			keyBits.CopyTo(keyBytes, 0);

			#region Check parity
			validSegments = CheckParity(ref validSegments, paritySetInBitArray, keyBits);
			#endregion

			// The key counts as valid only when all six segments pass.
			return new DisplayKeyConversionResult(validSegments.All(x => x), validSegments, keyBytes);
		}

		/// <summary>
		/// Apply autocorrection rules to a key: converts it to upper case and drops all symbols that are not allowed.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		internal static string AutoCorrectSymbols(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentNullException(nameof(key));
			}

			// Upper-casing happens before filtering so that lower-case letters survive; characters
			// outside the 32 symbols, such as '0', 'O', '1', 'I', hyphens or spaces, are dropped.
			return new string(key.ToUpperInvariant().Where(c => AllowedSymbols.Contains(c)).ToArray());
		}

		#region Keyparsing Part (unsafe and without parityCheck)

		/// <summary>
		/// Symbols 8, 17 and 26 are check symbols; the other 24 are data symbols holding bits 0 to
		/// 119. Each check symbol puts key bits (120-122, 123-125, 126-127) in its low bits and
		/// parity flags in its high bits. Returns false at the first unknown symbol.
		/// </summary>
		private static bool ExtractBitArraysOutOfString(string provisioningKey, out bool[] paritySetInBitArray, out BitArray keyBits)
		{
			keyBits = new BitArray(128);
			paritySetInBitArray = new bool[7];

			char[] keyChars = provisioningKey.ToCharArray();
			for (var i = 0; i < keyChars.Length; i++)
			{
				if (!TryDecodeSymbol(keyChars[i], out int value))
				{
					return false;
				}

				switch (i)
				{
					case 8:
						if ((value & 1) != 0)
						{
							keyBits.Set(120, true);
						}

						if ((value & 2) != 0)
						{
							keyBits.Set(121, true);
						}

						if ((value & 4) != 0)
						{
							keyBits.Set(122, true);
						}

						if ((value & 8) != 0)
						{
							paritySetInBitArray[0] = true;
						}

						if ((value & 16) != 0)
						{
							paritySetInBitArray[1] = true;
						}

						break;
					case 17:
						if ((value & 1) != 0)
						{
							keyBits.Set(123, true);
						}

						if ((value & 2) != 0)
						{
							keyBits.Set(124, true);
						}

						if ((value & 4) != 0)
						{
							keyBits.Set(125, true);
						}

						if ((value & 8) != 0)
						{
							paritySetInBitArray[2] = true;
						}

						if ((value & 16) != 0)
						{
							paritySetInBitArray[3] = true;
						}

						break;
					case 26:
						if ((value & 1) != 0)
						{
							keyBits.Set(126, true);
						}

						if ((value & 2) != 0)
						{
							keyBits.Set(127, true);
						}

						// Only two key bits remain in this symbol, so its value-4 bit carries flag
						// 6, which covers bits 120 to 127.
						if ((value & 4) != 0)
						{
							paritySetInBitArray[6] = true;
						}

						if ((value & 8) != 0)
						{
							paritySetInBitArray[4] = true;
						}

						if ((value & 16) != 0)
						{
							paritySetInBitArray[5] = true;
						}

						break;
					default:
						// Subtracting one for each check symbol already passed keeps the data bits
						// contiguous: i = 9 gives idx 8 and bits 40 to 44, and i = 25 gives idx 23
						// and bits 115 to 119.
						var idx = i;

						if (i > 8)
						{
							--idx;
						}

						if (i > 17)
						{
							--idx;
						}

						if ((value & 1) != 0)
						{
							keyBits.Set(5 * idx, true);
						}

						if ((value & 2) != 0)
						{
							keyBits.Set(5 * idx + 1, true);
						}

						if ((value & 4) != 0)
						{
							keyBits.Set(5 * idx + 2, true);
						}

						if ((value & 8) != 0)
						{
							keyBits.Set(5 * idx + 3, true);
						}

						if ((value & 16) != 0)
						{
							keyBits.Set(5 * idx + 4, true);
						}

						break;
				}
			}
			return true;
		}

		/// <summary>
		/// Each segment is a 20-bit run of data bits taken from four symbols. If the parity of the
		/// eight key bits held by check symbols fails, every segment is marked invalid.
		/// </summary>
		private static bool[] CheckParity(ref bool[] validSegments, bool[] paritySetInBitArray, BitArray keyBits)
		{
			validSegments[0] = CalculateParity(keyBits, 0, 20) == paritySetInBitArray[0];
			validSegments[1] = CalculateParity(keyBits, 20, 20) == paritySetInBitArray[1];
			validSegments[2] = CalculateParity(keyBits, 40, 20) == paritySetInBitArray[2];
			validSegments[3] = CalculateParity(keyBits, 60, 20) == paritySetInBitArray[3];
			validSegments[4] = CalculateParity(keyBits, 80, 20) == paritySetInBitArray[4];
			validSegments[5] = CalculateParity(keyBits, 100, 20) == paritySetInBitArray[5];
			if (CalculateParity(keyBits, 120, 8) != paritySetInBitArray[6])
			{
				validSegments = _noSegmentValid;
			}

			return validSegments;
		}

		/// <summary>
		/// Returns true for an odd count of set bits; for example, 3 set bits gives true, so the
		/// stored flag must also be set for that range to pass.
		/// </summary>
		private static bool CalculateParity(BitArray data, int startIdx, int length)
		{
			var numberOfSet = 0;
			for (var idx = 0; idx < length; idx++)
			{
				if (data.Get(startIdx + idx))
				{
					++numberOfSet;
				}
			}

			return (numberOfSet & 1) != 0;
		}

		private static bool TryDecodeSymbol(char symbol, out int value)
		{
			return _symbolToValueMap.TryGetValue(symbol, out value);
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Contains the result of conversion from display key to provisioning key in such fashion that it distinguish between valid and invalid key segments.
	/// </summary>
	public sealed class DisplayKeyConversionResult
	{
		#region +  Initialization  +
		/// <summary>
		/// Invalid sections are collected only for a failed result, and that needs validSections.
		/// On success the list is empty and Key holds the bytes. Section numbers are index plus
		/// one, so a failed segment 0 is reported as 1.
		/// </summary>
		public DisplayKeyConversionResult(bool result, bool[] validSections = null, byte[] key = null)
		{
			this.Result = result;

			var invalidSections = new List<int>();
			if (!result)
			{
			    for (int i = 0; i < validSections.Length; i++)
			    {
			        if (!validSections[i])
			        {
						invalidSections.Add(i + 1); // 1-based fields indices
			        }
			    }
			}
			else
			{
				Key = key;
			}

			InvalidSections = invalidSections;
		}
		#endregion


		#region +  Properties  +
		/// <summary>
		/// Gets a value indicating whether this instance represents a valid conversion.
		/// </summary>
		public bool Result { get; }

		/// <summary>
		/// Provides either invalid sections or an empty section (if result===true).
		/// </summary>
		public IReadOnlyCollection<int> InvalidSections { get; }

		/// <summary>
		/// Provides null if this result does not represent a valid conversion, otherwise the result of conversion.
		/// </summary>
		public byte[] Key { get; }
		#endregion
	}
}
