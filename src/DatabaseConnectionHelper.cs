/*
 * Decrypts a stored database password with Cipher.Decrypt, keyed by the UTF-8 bytes of the
 * passphrase constant below.
 */
using System.Text;
using CC4000Loader.Helpers;

namespace CC4000Loader
{
    public static class DatabaseConnectionHelper
    {
        public const string PasswordPassphrase = "YOUR_DATABASE_PASSWORD_PASSPHRASE";

        public static string Decrypt(string encryptedPassword)
        {
            return Cipher.Decrypt(encryptedPassword, Encoding.UTF8.GetBytes(PasswordPassphrase));
        }
    }
}
