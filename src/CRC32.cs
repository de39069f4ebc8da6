using System.IO;

namespace Shell
{
    /// <summary>
    /// CRC-32 (IEEE, as zlib's) of a file, as an unsigned decimal string
    /// </summary>
    public class CRC32
    {
        static uint[] s_table;

        public static string GetCRC32(string fullPath)
        {
            if (s_table == null)
            {
                uint[] table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                s_table = table;
            }
            uint crc = 0xFFFFFFFF;
            byte[] buf = File.ReadAllBytes(fullPath);
            for (int i = 0; i < buf.Length; i++)
            {
                crc = s_table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            }
            return (crc ^ 0xFFFFFFFF).ToString();
        }
    }
}
