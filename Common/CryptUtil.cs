/*
 * Encrypts and decrypts strings with AES, deriving a 256-bit key from the caller's key string via
 * PBKDF2 with a fixed salt and 1000 iterations. Each encryption uses a fresh random IV stored in
 * front of the ciphertext, so the same text encrypts differently each time yet decrypts with only
 * the key string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// 文字列の暗号化・復号（鍵はユーザ名から導出する AES）
    /// </summary>
    public static class CryptUtil
    {
        private static readonly byte[] SALT = Encoding.UTF8.GetBytes("Common.CryptUtil.Salt");

        /// <summary>
        /// 文字列を暗号化し、IV を先頭に付けた Base64 文字列で返す
        /// </summary>
        public static string encryptString(string text, string key)
        {
            using (Aes aes = createAes(key))
            {
                aes.GenerateIV();
                using (var stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ToArray so the final padded block
                    // is written; for "abc" the result is 16 IV bytes plus one 16-byte block, 44
                    // Base64 characters.
                    using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(text);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// encryptString で暗号化した文字列を復号する
        /// </summary>
        public static string decryptString(string cryptedText, string key)
        {
            byte[] data = Convert.FromBase64String(cryptedText);
            using (Aes aes = createAes(key))
            {
                // BlockSize is 128 bits, so the first 16 bytes are taken as the IV and all the
                // rest is decrypted in one call.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes createAes(string key)
        {
            Aes aes = Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(key, SALT, 1000))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }
    }
}
