using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
    /// <summary>
    /// Class to decode a display key (known provisoning key) to its key bytes. Each section carries a parity bit, so invalid sections can be detected.
    /// </summary>
    public static class DisplayKey
    {
        /// <summary>Lookup dictionary to get the integer value of a symbol in the provisioning key.</summary>
        private static readonly IDictionary<char, int> _symbolToValueMap = AllowedSymbols.ToDictionary(c => c, c => AllowedSymbols.IndexOf(c));

        /// <summary>Empty boolean array.</summary>
        private static readonly bool[] _noSegmentValid = new bool[6];

        /// <summary>Valid characters without similar symbols.</summary>
        public const string AllowedSymbols = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        /// <summary>Expected length of a valid provisioning key.</summary>
        public const int ExpectedKeyLength = 27;

        /// <summary>Gets the key from the provisioning equivalent string.</summary>
        /// <param name="displayKey">Display key Key.</param>
        /// <returns>The conversion result with the decoded key.</returns>
        public static DisplayKeyConversionResult DeriveKey(string displayKey)
        {
            if (string.IsNullOrEmpty(displayKey))
            {
                throw new ArgumentNullException(nameof(displayKey));
            }

            displayKey = AutoCorrectSymbols(displayKey);

            bool[] bitBlockOk = new bool[6];
            Array.Copy(_noSegmentValid, bitBlockOk, 6);

            if (displayKey.Length != ExpectedKeyLength)
            {
                return new DisplayKeyConversionResult(false, _noSegmentValid);
            }

            if (!ExtractBitArraysOutOfString(displayKey, out var paritySetInBitArray, out var keyBits))
            {
                return new DisplayKeyConversionResult(false, _noSegmentValid);
            }

            byte[] asciiKeyAsByteArray = new byte[16];
            keyBits.CopyTo(asciiKeyAsByteArray, 0);
            var sections = CheckParity(ref bitBlockOk, paritySetInBitArray, keyBits);

            return new DisplayKeyConversionResult(sections.All(x => x), sections, asciiKeyAsByteArray);
        }

        /// <summary>Replaces or deletes the forbidden characters.</summary>
        /// <param name="key">The raw key.</param>
        /// <returns>The key wihtout forbidden characters.</returns>
        internal static string AutoCorrectSymbols(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            return new string(key.ToUpperInvariant().Where(c => AllowedSymbols.Contains(c)).ToArray());
        }

        /// <summary>
        /// Extracts the arrays out of the provisioning key:
        /// Symbols 0 - 7:   contain data for bits 0 - 39
        /// Symbols 9 - 16:  contain data for bits 40 - 79
        /// Symbols 18 - 25: contain data for bits 80 - 119
        /// Symbols   8:     contain data for bits 120 - 122 and parity 0 and 1
        /// Symbols  17:     contain data for bits 123 - 125 and parity 2 and 3
        /// Symbols  26:     contain data for bits 126 - 127 and parity 6, 4 and 5
        /// </summary>
        /// <param name="provisioningKey">The provisioning key as string.</param>
        /// <param name="paritySetInBitArray">Parity blocks containing the bits parsed from the string.</param>
        /// <param name="keyBits">The key bits.</param>
        private static bool ExtractBitArraysOutOfString(string provisioningKey, out bool[] paritySetInBitArray, out BitArray keyBits)
        {
            keyBits = new BitArray(16 * 8);
            paritySetInBitArray = new bool[7];
            var provisioningKeyArray = provisioningKey.ToCharArray();
            var numberInKey = 0;

            for (int i = 0; i < provisioningKeyArray.Length; i++)
            {
                if (!TryDecodeSymbol(provisioningKeyArray[i], out numberInKey))
                {
                    return false;
                }

                switch (i)
                {
                    case 8:
                        if ((numberInKey & 1) == 1)
                        {
                            keyBits.Set(120, true);
                        }

                        if ((numberInKey & 2) == 2)
                        {
                            keyBits.Set(121, true);
                        }

                        if ((numberInKey & 4) == 4)
                        {
                            keyBits.Set(122, true);
                        }

                        if ((numberInKey & 8) == 8)
                        {
                            paritySetInBitArray[0] = true;
                        }

                        if ((numberInKey & 16) == 16)
                        {
                            paritySetInBitArray[1] = true;
                        }

                        break;
                    case 17:
                        if ((numberInKey & 1) == 1)
                        {
                            keyBits.Set(123, true);
                        }

                        if ((numberInKey & 2) == 2)
                        {
                            keyBits.Set(124, true);
                        }

                        if ((numberInKey & 4) == 4)
                        {
                            keyBits.Set(125, true);
                        }

                        if ((numberInKey & 8) == 8)
                        {
                            paritySetInBitArray[2] = true;
                        }

                        if ((numberInKey & 16) == 16)
                        {
                            paritySetInBitArray[3] = true;
                        }

                        break;
                    case 26:
                        if ((numberInKey & 1) == 1)
                        {
                            keyBits.Set(126, true);
                        }

                        if ((numberInKey & 2) == 2)
                        {
                            keyBits.Set(127, true);
                        }

                        if ((numberInKey & 4) == 4)
                        {
                            paritySetInBitArray[6] = true;
                        }

                        if ((numberInKey & 8) == 8)
                        {
                            paritySetInBitArray[4] = true;
                        }

                        if ((numberInKey & 16) == 16)
                        {
                            paritySetInBitArray[5] = true;
                        }

                        break;
                    default:
                        var index = i;

                        if (i > 8)
                        {
                            index--;
                        }

                        if (i > 17)
                        {
                            index--;
                        }

                        if ((numberInKey & 1) == 1)
                        {
                            keyBits.Set(5 * index, true);
                        }

                        if ((numberInKey & 2) == 2)
                        {
                            keyBits.Set((5 * index) + 1, true);
                        }

                        if ((numberInKey & 4) == 4)
                        {
                            keyBits.Set((5 * index) + 2, true);
                        }

                        if ((numberInKey & 8) == 8)
                        {
                            keyBits.Set((5 * index) + 3, true);
                        }

                        if ((numberInKey & 16) == 16)
                        {
                            keyBits.Set((5 * index) + 4, true);
                        }

                        break;
                }
            }

            return true;
        }

        /// <summary>Checks the parity of each data block.</summary>
        /// <param name="validSegments">Bit array indicating validity of each data block.</param>
        /// <param name="paritySetInBitArray">Bit array containing the parity data that has been extracted from the provisioning key.</param>
        /// <param name="keyBits">Bit array containing the data blocks.</param>
        /// <returns>Bit array indicating validity of each data block.</returns>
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

        /// <summary>Calculates the parity of a bit array.</summary>
        /// <param name="data">The data.</param>
        /// <param name="startIdx">Start index of block to be calculated.</param>
        /// <param name="length">Data length to be calculated.</param>
        /// <returns>Parity check value.</returns>
        private static bool CalculateParity(BitArray data, int startIdx, int length)
        {
            var count = 0;

            for (int i = 0; i < length; i++)
            {
                if (data.Get(startIdx + i))
                {
                    count++;
                }
            }

            return count % 2 == 1;
        }

        /// <summary>Loookup an integer value for a given symbol to decode the provisioning key.</summary>
        /// <param name="symbol">Symbol (char) to match.</param>
        /// <param name="value">Value (integer) of the given symbol.</param>
        /// <returns>Whether the symbol is an allowed symbol.</returns>
        private static bool TryDecodeSymbol(char symbol, out int value) => _symbolToValueMap.TryGetValue(symbol, out value);
    }
}
