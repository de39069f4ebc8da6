using System.Security.Cryptography;
using System.Text;

namespace Shell
{
    public class Md5
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes, 32 lower-case hex digits
        /// </summary>
        public static string Sum(string str)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(str));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
