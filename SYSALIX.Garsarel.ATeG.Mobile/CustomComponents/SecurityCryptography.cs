using System;
using System.Security.Cryptography;
using System.Text;
using PCLCrypto;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    internal class SecurityCryptography
    {
        /// <summary>
        /// PBKDF2 (HMAC-SHA1) rounds of a new hash; a stored hash keeps the count it was made with.
        /// </summary>
        private const int Iteracoes = 100000;

        /// <summary>
        /// Salted, slow hash: PBKDF2-HMAC-SHA1 over the UTF-8 bytes of input, with a fresh random
        /// salt followed by the UTF-8 bytes of key, returned as "PBKDF2$rounds$salt$hash" (Base64
        /// parts), so the same password never gives the same text twice.
        /// </summary>
        public static string GetHash(string input, string key)
        {
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            return $"PBKDF2${Iteracoes}${Convert.ToBase64String(salt)}${Convert.ToBase64String(Pbkdf2(input, key, salt, Iteracoes))}";
        }

        private static byte[] Pbkdf2(string input, string key, byte[] salt, int iteracoes)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);
            var saltKey = new byte[salt.Length + keyBytes.Length];
            salt.CopyTo(saltKey, 0);
            keyBytes.CopyTo(saltKey, salt.Length);
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(input), saltKey, iteracoes))
                return pbkdf2.GetBytes(20);
        }

        /// <summary>
        /// The form stored before the salted hash: HMAC-SHA1 over the UTF-8 bytes of input, keyed
        /// by the UTF-8 bytes of key, as Base64 (always 28 characters for the 20-byte digest).
        /// Only read, so that users saved before keep logging in until their next online login.
        /// </summary>
        private static string GetHashHmacSha1(string input, string key)
        {
            var mac = WinRTCrypto.MacAlgorithmProvider.OpenAlgorithm(MacAlgorithm.HmacSha1);
            var keyMaterial = WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(key, Encoding.UTF8);
            var cryptoKey = mac.CreateKey(keyMaterial);
            var assinatura = WinRTCrypto.CryptographicEngine.Sign(cryptoKey, WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(input, Encoding.UTF8));
            return WinRTCrypto.CryptographicBuffer.EncodeToBase64String(assinatura);
        }

        /// <summary>
        /// Reads both the salted form and the older HMAC-SHA1 one. Any exception while hashing,
        /// such as a null argument, yields false. The digests are compared in constant time.
        /// </summary>
        public static bool Verify(string password, string key, string hashedPassword)
        {
            try
            {
                string[] partes = hashedPassword.Split('$');
                byte[] esperado, calculado;
                if (partes.Length == 4 && partes[0] == "PBKDF2")
                {
                    esperado = Convert.FromBase64String(partes[3]);
                    calculado = Pbkdf2(password, key, Convert.FromBase64String(partes[2]), int.Parse(partes[1]));
                }
                else
                {
                    esperado = Convert.FromBase64String(hashedPassword);
                    calculado = Convert.FromBase64String(GetHashHmacSha1(password, key));
                }

                int diferenca = esperado.Length ^ calculado.Length;
                for (int i = 0; i < esperado.Length && i < calculado.Length; i++)
                    diferenca |= esperado[i] ^ calculado[i];
                return diferenca == 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
