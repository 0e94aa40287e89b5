using System.Collections.Generic;

namespace Ixdalin.Security.SmartSec.KeyHandling;

/// <summary>
/// Provides results of key derivation methods
/// </summary>
public sealed class KeyResult
{
    /// <summary>
    /// Returns if the result is successful
    /// </summary>
    public bool Result
    {
        get;
    }

    /// <summary>
    /// Invalid certificate sections repairment
    /// </summary>
    public List<int> InvalidSections
    {
        get;
    }

    /// <summary>
    /// Returns the derived key
    /// </summary>
    public byte[] Key
    {
        get;
    }

    /// <summary>
    /// KeyResult constructor with parameters
    /// </summary>
    /// <param name="result">the result that can be true for success or false for fail</param>
    /// <param name="validSections">list of valid sections</param>
    /// <param name="key">the key to the device</param>
    public KeyResult(bool result, bool[]? validSections = null, byte[]? key = null)
    {
        Result = result;
        InvalidSections = [];

        if (!result)
        {
            // A failed result needs a non-null section array, or this loop throws.
            for (int counter = 0; counter < validSections!.Length; counter++)
            {
                if (!validSections[counter])
                {
                    // Section numbers are one-based, and a false entry is recorded, so false at
                    // index 0 gives 1.
                    InvalidSections.Add(counter + 1);
                }
            }
        }
        else
        {
            // Key is set only on success, so it stays null on a failed result.
            Key = key!;
        }
    }
}
