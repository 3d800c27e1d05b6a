/*
 * Produces hex digests, MD5 of a byte array and SHA-256 of a file. Both are lowercase with no
 * separators, so a SHA-256 result is 64 characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace CC4000Loader.Helpers
{
    public class Sha256Helper
    {
        public static string CalculateMd5(byte[] fileBytes)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(fileBytes)).Replace("-", "").ToLowerInvariant();
            }
        }

        public static string Sha256CheckSum(string filePath)
        {
            using (SHA256Managed sha256 = new SHA256Managed())
            {
                using (var fileStream = File.OpenRead(filePath))
                {
                    // Hashes straight from the file stream, so the whole file is never loaded into
                    // memory.
                    return BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
