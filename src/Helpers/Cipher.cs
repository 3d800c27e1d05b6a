/*
 * Encrypts and decrypts strings with AES-256 in CBC mode. The password bytes are first hashed with
 * SHA-256, then stretched with PBKDF2 over 2048 iterations and the static salt to produce both the
 * key and the IV. The public methods handle UTF-8 and Base64 conversion. The private byte
 * overloads do the cipher work by writing through a CryptoStream into a MemoryStream. Decrypt only
 * recovers text made by Encrypt with the same password bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CC4000Loader.Helpers
{
    public static class Cipher
    {
        private static readonly byte[] SaltBytes = { 0, 0, 0, 0, 0, 0, 0, 0 };

        #region Public

        public static string Encrypt(string plainText, byte[] passwordBytes)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Hashing first always gives the derivation a 32-byte input, whatever the password
            // length.
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            var bytesEncrypted = Encrypt(plainTextBytes, passwordBytes);

            return Convert.ToBase64String(bytesEncrypted);
        }

        public static string Decrypt(string encryptedText, byte[] passwordBytes)
        {
            var cipherBytes = Convert.FromBase64String(encryptedText);

            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            var bytesDecrypted = Decrypt(cipherBytes, passwordBytes);

            return Encoding.UTF8.GetString(bytesDecrypted);
        }

        #endregion
        #region Private

        private static byte[] Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
        {
            using (var ms = new MemoryStream())
            {
                using (var aes = new RijndaelManaged())
                {
                    var key = new Rfc2898DeriveBytes(passwordBytes, SaltBytes, 2048);

                    aes.KeySize = 256;
                    aes.BlockSize = 128;

                    // The key takes the first 32 derived bytes and the IV the next 16. Both
                    // methods must keep this order, or decryption stops matching encryption.
                    aes.Key = key.GetBytes(aes.KeySize / 8);
                    aes.IV = key.GetBytes(aes.BlockSize / 8);

                    aes.Mode = CipherMode.CBC;

                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                        // Closing flushes the final padded block. ms.ToArray is called after this,
                        // and it still works on a closed MemoryStream.
                        cs.Close();
                    }

                    return ms.ToArray();
                }
            }
        }

        private static byte[] Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            using (var ms = new MemoryStream())
            {
                using (var aes = new RijndaelManaged())
                {
                    var key = new Rfc2898DeriveBytes(passwordBytes, SaltBytes, 2048);

                    aes.KeySize = 256;
                    aes.BlockSize = 128;

                    aes.Key = key.GetBytes(aes.KeySize / 8);
                    aes.IV = key.GetBytes(aes.BlockSize / 8);

                    aes.Mode = CipherMode.CBC;

                    // A wrong password or altered data normally fails the default PKCS7 padding
                    // check and throws a CryptographicException.
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                        cs.Close();
                    }

                    return ms.ToArray();
                }
            }
        }

        #endregion
    }
}
