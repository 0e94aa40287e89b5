/*
 * Rates a password from zxcvbn's guess count. The count is turned into bits as its base-2
 * logarithm, rounded, and those bits are sorted into five ordered strength levels. An empty
 * password skips zxcvbn and is rated VeryWeak with 0 bits.
 */
using System;
using Zxcvbn;

namespace Ixdalin.Security.SmartSec.KeyHandling
{
	public enum PasswordStrengthLevel
	{
		VeryWeak = 0,
		Weak,
		Moderate,
		Strong,
		VeryStrong,
	}

	public static class PasswordAssessor
	{
		/// <summary>
		/// Assess the password strength based on the well-known dictionary attack methods.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">password</exception>
		/// <param name="password"></param>
		/// <returns></returns>
		public static PasswordAssessment AssessPassword(string password)
		{
			if (password == null)
			{
				throw new ArgumentNullException(nameof(password));
			}

			if (password.Length == 0)
			{
				return new PasswordAssessment(PasswordStrengthLevel.VeryWeak, 0);
			}

			return MapResult(Core.EvaluatePassword(password, null));
		}

		private static PasswordAssessment MapResult(Result result)
		{
			// For example, 1e20 guesses gives a log2 of about 66.4, which rounds to 66 bits and
			// rates as Moderate.
			int entropyInBits = (int)Math.Round(Math.Log2(result.Guesses));
			return new PasswordAssessment(MapEntropyToStrength(entropyInBits), entropyInBits);
		}

		private static PasswordStrengthLevel MapEntropyToStrength(int bits)
		{
			// The bands are: below 55 VeryWeak, 55-62 Weak, 63-82 Moderate, 83-127 Strong, and 128
			// or more VeryStrong.
			if (bits >= 128)
			{
				return PasswordStrengthLevel.VeryStrong;
			}

			if (bits >= 83)
			{
				return PasswordStrengthLevel.Strong;
			}

			if (bits >= 63)
			{
				return PasswordStrengthLevel.Moderate;
			}

			if (bits >= 55)
			{
				return PasswordStrengthLevel.Weak;
			}

			return PasswordStrengthLevel.VeryWeak;
		}		
	}
}
