using System.Text;

namespace GarvaDex
{
    public static class MD5
    {
        /// <summary>
        /// The lowercase hex MD5 of the string's UTF-8 bytes.
        /// </summary>
        public static string Get(string input)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }
    }
}
