/*
 * Each call creates its own TripleDES object with a shared 24-byte key. That key is derived once,
 * when the static field is first used, by Rfc2898DeriveBytes with 1000 iterations. EncryptString
 * puts the freshly generated IV in front of the cipher text. DecryptString takes the first
 * BlockSize/8 bytes (8 for Triple DES) back as the IV and decrypts the rest, so it reads only text
 * laid out the way EncryptString writes it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PRIVARA.Common.Utilities
{
    /// <summary>
    /// Triple DES (CBC, PKCS7) over the UTF-8 text. Each result is Base64 of a fresh IV followed
    /// by the cipher text; empty text stays empty both ways.
    /// </summary>
    public class TripleDESStringEncryptor : IStringEncryptor
    {
        /// <summary>
        /// A 24-byte key gives Triple DES three separate 8-byte subkeys.
        /// </summary>
        private static readonly byte[] Key =
            new Rfc2898DeriveBytes("PRIVARA.Common.Utilities.StringEncryptor", Encoding.UTF8.GetBytes("PhdRegistry"), 1000).GetBytes(24);

        public string EncryptString(string plainText)
        {
            if (string.IsNullOrEmpty(plainText)) return plainText;

            using (TripleDES des = TripleDES.Create())
            {
                des.Key = Key;
                des.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                using (ICryptoTransform encryptor = des.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    // For example, 5 bytes of UTF-8 text pad to one 8-byte block, so the result
                    // holds 8 IV bytes plus 8 cipher bytes, which is 16 bytes or 24 Base64
                    // characters.
                    byte[] result = new byte[des.IV.Length + cipher.Length];
                    des.IV.CopyTo(result, 0);
                    cipher.CopyTo(result, des.IV.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        public string DecryptString(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText)) return encryptedText;

            // Input that is not valid Base64 throws a FormatException here, before any decryption
            // is tried.
            byte[] data = Convert.FromBase64String(encryptedText);
            using (TripleDES des = TripleDES.Create())
            {
                // This matches the IV length written by EncryptString, because GenerateIV produces
                // one block's worth of bytes.
                int ivLength = des.BlockSize / 8;
                byte[] iv = new byte[ivLength];
                Array.Copy(data, iv, ivLength);
                des.Key = Key;
                des.IV = iv;
                using (ICryptoTransform decryptor = des.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength));
                }
            }
        }
    }
}
