using System.Security.Cryptography;
using System.Text;

namespace Domain.Shared
{
    /// <summary>
    /// Passwords are stored as the SHA-256 of their UTF-8 text, in 64 upper-case hex digits.
    /// </summary>
    public static class HandleThePassword
    {
        public static string Crypt(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }

        public static bool IsCripted(string text)
        {
            return text.Length == 64 && text.All(Uri.IsHexDigit);
        }
    }
}
