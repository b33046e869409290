// Stand-in for PCLCrypto: the HMAC-SHA1 calls the app makes, handed on to
// System.Security.Cryptography.HMACSHA1.
using System;
using System.Security.Cryptography;
using System.Text;

namespace PCLCrypto
{
    public enum MacAlgorithm { HmacSha1 }

    public static class WinRTCrypto
    {
        public static MacAlgorithmProvider MacAlgorithmProvider { get; } = new MacAlgorithmProvider();
        public static CryptographicBuffer CryptographicBuffer { get; } = new CryptographicBuffer();
        public static CryptographicEngine CryptographicEngine { get; } = new CryptographicEngine();
    }

    public class MacAlgorithmProvider
    {
        public MacAlgorithmProvider OpenAlgorithm(MacAlgorithm algorithm)
        {
            if (algorithm != MacAlgorithm.HmacSha1) throw new NotSupportedException(algorithm.ToString());
            return this;
        }

        public CryptographicKey CreateKey(byte[] keyMaterial) => new CryptographicKey((byte[])keyMaterial.Clone());
    }

    public class CryptographicKey
    {
        internal CryptographicKey(byte[] material) { Material = material; }
        internal byte[] Material { get; }
    }

    public class CryptographicBuffer
    {
        public byte[] ConvertStringToBinary(string value, Encoding encoding) => encoding.GetBytes(value);
        public string EncodeToBase64String(byte[] buffer) => Convert.ToBase64String(buffer);
    }

    public class CryptographicEngine
    {
        public byte[] Sign(CryptographicKey key, byte[] data)
        {
            using (var hmac = new HMACSHA1(key.Material))
                return hmac.ComputeHash(data);
        }
    }
}
