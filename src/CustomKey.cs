using System;
using System.Net.NetworkInformation;

namespace Ixdalin.Security.SmartSec.KeyHandling;

/// <summary>
/// Provides custom (chip level) key derivation methods
/// </summary>
[Obsolete("CustomKey is deprecated, please use MasterKey or DeviceCommunicationKey instead.")]
public static class CustomKey
{
    /// <summary>
    /// Parameter iterationCount for derivation.
    /// </summary>
#pragma warning disable S2245
    private const int _iterationCount = 100000;
#pragma warning restore S2245

    /// <summary>
    /// 128 bit (16 byte) key size
    /// </summary>
    private const int _keySize = 128;

    /// <summary>
    /// Derives the chip level key
    /// </summary>
    /// <returns>128 bit (16 byte) chip level key</returns>
    /// <param name="password">Should be the chip-level password. In case of Sensor 2 - Raw Sensor modules / platform software password set by Ixdalin.Security.PlatformConnector.ASAProtocol</param>
    /// <param name="macAddress">Should be the mac address of the module (in case of 11-2x-xxxx-xxxx, the corresponding wlan or 802.3 mac address of the module)</param>
    /// <param name="serialNo">Should be the module specific serial number (in case 11-2x-xxxx-xxxx, the corresponding part)</param>
    public static KeyResult DeriveKey(string password, PhysicalAddress macAddress, string serialNo)
    {
        // The salt is built from the MAC address and serial number, so each module gets its own
        // key even when modules share a password.
        return DeriveKey(password, SaltHandling.GetSalt(macAddress, serialNo));
    }

    /// <summary>
    /// Both password and salt must be non-empty, and an empty value throws the same exception as a
    /// null one.
    /// </summary>
    internal static KeyResult DeriveKey(string password, byte[] salt)
    {
        if (string.IsNullOrEmpty(password))
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (salt == null || salt.Length == 0)
        {
            throw new ArgumentNullException(nameof(salt));
        }

        // PBKDF2 output length is given in bytes, so the 128 bit key size is divided by 8 to
        // request 16 bytes.
        var derivedKey = Microsoft.AspNetCore.Cryptography.KeyDerivation.KeyDerivation.Pbkdf2(password, salt, Microsoft.AspNetCore.Cryptography.KeyDerivation.KeyDerivationPrf.HMACSHA256, _iterationCount, _keySize / 8);

        // This path only ever reports success and never fills the section list.
        return new KeyResult(true, null, derivedKey);
    }
}
