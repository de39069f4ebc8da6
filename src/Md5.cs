using System;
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
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(str)));
        }
    }
}
