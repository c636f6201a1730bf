/*
 * Hashes a string with SHA-256 over its UTF-8 bytes and returns the digest as lowercase hex, the
 * form ApiTokenController compares with stored password hashes.
 */
using System.Security.Cryptography;
using System.Text;

namespace Dallefen.Utility
{
    public static class Common
    {
        public static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();
                foreach (byte b in bytes)
                {
                    // x2 pads each byte to two digits, so 10 gives 0a.
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
