/*
 * An immutable pair of a strength level and its entropy in bits; negative entropy is rejected with
 * ArgumentOutOfRangeException.
 */
using System;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
	public sealed class PasswordAssessment
	{
		public PasswordAssessment(PasswordStrengthLevel strengthLevel, int entropyInBits)
		{
			if (entropyInBits < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(entropyInBits));
			}

			StrengthLevel = strengthLevel;
			EntropyInBits = entropyInBits;
		}

		public PasswordStrengthLevel StrengthLevel { get; }
		public int EntropyInBits { get; }
	}
}
