using System;
using System.Text;
using PCLCrypto;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    internal class SecurityCryptography
    {
        /// <summary>
        /// HMAC-SHA1 over the UTF-8 bytes of input, keyed by the UTF-8 bytes of key, returned as
        /// Base64 (always 28 characters for the 20-byte digest).
        /// </summary>
        public static string GetHash(string input, string key)
        {
            var mac = WinRTCrypto.MacAlgorithmProvider.OpenAlgorithm(MacAlgorithm.HmacSha1);
            var keyMaterial = WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(key, Encoding.UTF8);
            var cryptoKey = mac.CreateKey(keyMaterial);
            var buffMsg = WinRTCrypto.CryptographicEngine.Sign(cryptoKey, WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(input, Encoding.UTF8));
            return WinRTCrypto.CryptographicBuffer.EncodeToBase64String(buffMsg);
        }

        /// <summary>
        /// Any exception while hashing, such as a null argument, yields false. The comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public static bool Verify(string password, string key, string hashedPassword)
        {
            try
            {
                return GetHash(password, key).Equals(hashedPassword);
            }
            catch
            {
                return false;
            }
        }
    }
}
