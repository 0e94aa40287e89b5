using System.Collections.Generic;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
    ///<summary>Class to hold the result of display key conversion.</summary>
    public sealed class DisplayKeyConversionResult
    {
        /// <summary>Gets the result.</summary>
        public bool Result { get; }

        /// <summary>Gets the bad sections.</summary>
        public IReadOnlyCollection<int> InvalidSections { get; }

        /// <summary> Gets the decoded key.</summary>
        public byte[] Key { get; }

        /// <summary> Initializes a new instance of the <see cref="DisplayKeyConversionResult"/> class.</summary>
        /// <param name="result">Result of the display key conversion.</param>
        /// <param name="validSections">Validity of each section; the invalid ones are listed if the key can not be converted.</param>
        /// <param name="key">The decoded key.</param>
        public DisplayKeyConversionResult(bool result, bool[] validSections = null, byte[] key = null)
        {
            Result = result;

            var badSections = new List<int>();

            if (!result)
            {
                for (int i = 0; i < validSections.Length; i++)
                {
                    if (!validSections[i])
                    {
                        badSections.Add(i + 1);
                    }
                }
            }
            else
            {
                Key = key;
            }

            InvalidSections = badSections;
        }
    }
}
