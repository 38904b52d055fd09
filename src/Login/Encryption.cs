/*
 * AES-CBC string encryption helpers with no state shared between calls.
 * ConvertEncryptStringForApplicantIndex derives key and IV from one key string and wraps the
 * Base64 ciphertext in a second Base64 layer. ConvertEncryptString derives the key from a keyword
 * hash with a zero IV and hands off to EncryptString, whose output DecryptString reverses when
 * given the same key and IV.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ValreVio.Login
{
    class Encryption
    {
        /// <summary>
        /// Key is the SHA-256 of the ASCII key string; IV is the first 16 bytes of that same hash.
        /// Example: a 5-byte UTF-8 value pads to one 16-byte block whose Base64 is 24 characters;
        /// encoding those 24 characters again yields 32, so a reader must Base64-decode twice.
        /// </summary>
        public string ConvertEncryptStringForApplicantIndex(string value, string keyValue)
        {
            var sha256Hash = SHA256.Create();
            var key = sha256Hash.ComputeHash(Encoding.ASCII.GetBytes(keyValue));
            // Hashing the same bytes again returns the same 32 bytes as the key; only the first 16
            // are kept as the IV.
            var iv = sha256Hash.ComputeHash(Encoding.ASCII.GetBytes(keyValue));
            var buffer = new byte[16];

            Array.Copy(iv, 0, buffer, 0, 16);
            iv = buffer;
            // Key는 keyValue의 HASH, IV는 해당 HASH BYTE의 앞에서부터 16바이트로 지정.

            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = iv;

                var memoryStream = new MemoryStream();

                ICryptoTransform cryptoTransform = aes.CreateEncryptor();
                var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);

                var buf = Encoding.UTF8.GetBytes(value);

                // 암호화
                cryptoStream.Write(buf, 0, buf.Length);
                // Writes the final PKCS7-padded block; without it ToArray would miss the last
                // block.
                cryptoStream.FlushFinalBlock();

                var result = memoryStream.ToArray();

                // 마무리
                memoryStream.Close();
                cryptoStream.Close();

                string encrypted = Convert.ToBase64String(result, 0, result.Length);

                // The second layer Base64-encodes the UTF-8 bytes of the first Base64 string.
                encrypted = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(encrypted));

                return encrypted;
            }
        }

        /// <summary>
        /// Same derivation RequestCertificationNum uses inline: SHA-256 of the ASCII keyword as a
        /// 32-byte key and a zero IV. ASCII encoding turns non-ASCII characters into '?', so
        /// keywords differing only in such characters give the same key.
        /// </summary>
        public string ConvertEncryptString(string word, string keyword)
        {
            // Key는 keyword의 SHA256 해시
            byte[] key = null;
            // IV는 0으로 채운 16바이트
            byte[] iv = null;

            //key값 base 64 말고 바이트 값 ascii로 바로 반환
            SHA256 sha256Hash = SHA256.Create();
            key = sha256Hash.ComputeHash(Encoding.ASCII.GetBytes(keyword));
            iv = new byte[16];

            return EncryptString(word, key, iv); 
        }

        // 암호화
        public string EncryptString(string plainText, byte[] key, byte[] iv)
        {
            string encrypted;
            // Only mode, key and IV are set, so padding stays at the Aes default of PKCS7 and the
            // key length picks the AES variant; a key that is not 16, 24 or 32 bytes or an IV that
            // is not 16 bytes makes the setters throw.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor();

                MemoryStream memoryStream = new MemoryStream();

                CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

                byte[] buf = Encoding.UTF8.GetBytes(plainText);

                // 암호화
                cryptoStream.Write(buf, 0, buf.Length);
                cryptoStream.FlushFinalBlock();

                byte[] result = memoryStream.ToArray();

                // 마무리
                memoryStream.Close();
                cryptoStream.Close();

                // 결과 값 base 64 인코딩 하여 문자열 전환해서 받기
                encrypted = Convert.ToBase64String(result, 0, result.Length);
            }

            return encrypted;
        }

        // 복호화
        public string DecryptString(string cipherText, byte[] key, byte[] iv)
        {
            string plaintext = string.Empty;
            // Needs the same key and IV EncryptString used, and Base64 input. Malformed Base64
            // throws FormatException and a wrong key usually fails the padding check with
            // CryptographicException; both propagate after the finally block closes the streams.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor();

                MemoryStream memoryStream = new MemoryStream();

                CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);
                try
                {
                    // base 64 인코딩 string => byte로 전환
                    byte[] encrypted = Convert.FromBase64String(cipherText);

                    // 복호화
                    cryptoStream.Write(encrypted, 0, encrypted.Length);
                    cryptoStream.FlushFinalBlock();

                    byte[] result = memoryStream.ToArray();

                    // Bytes are read back as UTF-8, matching the encoding EncryptString used.
                    plaintext = Encoding.UTF8.GetString(result, 0, result.Length);
                }
                finally
                {
                    memoryStream.Close();
                    cryptoStream.Close();
                }
            }

            return plaintext;
        }
    }
}
