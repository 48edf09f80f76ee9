/*
 * Encrypt and Decrypt share one stored format: Base64 of the IV followed by the AES cipher text,
 * keyed by a SHA-256 hash of DeviceCode. Text decrypts only where DeviceCode, which comes from the
 * machine name and user name, is the same as when it was written.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OFD_Prisabex
{
    /// <summary>
    /// 本地用户数据加密：AES, keyed by the device code, with a random IV stored before the
    /// cipher text; Base64 text.
    /// </summary>
    public static class EncryptionHelperBase
    {
        public static string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            using (MemoryStream output = new MemoryStream())
            {
                // A fresh IV on each call makes the same text encrypt differently each time;
                // Decrypt reads it back from the first 16 bytes.
                aes.GenerateIV();
                output.Write(aes.IV, 0, aes.IV.Length);
                // The CryptoStream must be disposed before output.ToArray, since disposing it
                // writes the final padded block.
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    crypto.Write(plain, 0, plain.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = CreateAes())
            {
                // BlockSize is 128 bits, so the IV is 16 bytes; data shorter than that makes
                // Array.Copy throw, and LoadUserConfig catches this and returns null.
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

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, so the key is 256 bits.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(AssemblyInfoHelpBase.DeviceCode));
            }
            return aes;
        }
    }
}
