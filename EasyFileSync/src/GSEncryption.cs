using System;
using System.Security.Cryptography;
using System.Text;

namespace IxneLorWcfService
{
    /// <summary>
    /// Reversible encryption of the user names and passwords kept in project files, and of the
    /// machine values sent to the web service. The text out is hexadecimal, so it fits in XML and
    /// in a URL path. The same text always gives the same result.
    /// </summary>
    public class GSEncryption
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("GreenSunIT.GSEncryption");

        private static SymmetricAlgorithm CreateAes()
        {
            Aes aes = Aes.Create();
            Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes("SmartFileNDbSync", salt, 1000);
            aes.Key = derive.GetBytes(32);
            aes.IV = derive.GetBytes(16);
            return aes;
        }

        public static string Encrypt(string plainText)
        {
            using (SymmetricAlgorithm aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return BitConverter.ToString(cipher).Replace("-", "");
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] cipher = new byte[cipherText.Length / 2];
            for (int i = 0; i < cipher.Length; i++)
            {
                cipher[i] = Convert.ToByte(cipherText.Substring(i * 2, 2), 16);
            }
            using (SymmetricAlgorithm aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
