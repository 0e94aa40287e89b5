/*
 * Stand-in, not the real library: the Zxcvbn API that src/PasswordAssessor.cs calls
 * (Core.EvaluatePassword and Result.Guesses) is not served by the package registry. It hands the
 * estimate on to the served package zxcvbn-core 1.1.17 and gives its entropy in bits as a guess
 * count, 2 to the power of that entropy.
 */
extern alias ZxcvbnCore;

using System;
using System.Collections.Generic;

namespace Zxcvbn
{
	/// <summary>
	/// Estimates how many guesses a password takes to crack.
	/// </summary>
	public static class Core
	{
		#region +  Methods  +
		/// <summary>
		/// Evaluates the password with zxcvbn-core.
		/// </summary>
		/// <param name="password">The password to evaluate.</param>
		/// <param name="userInputs">Words known about the user, such as the user name; may be null.</param>
		/// <returns>The estimated guess count.</returns>
		public static Result EvaluatePassword(string password, IEnumerable<string>? userInputs)
		{
			var estimate = new ZxcvbnCore::Zxcvbn.Zxcvbn().EvaluatePassword(password, userInputs);
			return new Result(Math.Pow(2, estimate.Entropy));
		}
		#endregion
	}

	/// <summary>
	/// The result of a password evaluation.
	/// </summary>
	public sealed class Result
	{
		#region +  Initialization  +
		/// <summary>
		/// Initializes a new instance of the <see cref="Result"/> class.
		/// </summary>
		/// <param name="guesses">The estimated guess count.</param>
		public Result(double guesses)
		{
			Guesses = guesses;
		}
		#endregion


		#region +  Properties  +
		/// <summary>
		/// Gets the estimated number of guesses needed to crack the password.
		/// </summary>
		public double Guesses { get; }
		#endregion
	}
}
