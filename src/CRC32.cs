using System.IO;

namespace Shell
{
    /// <summary>
    /// CRC-32 (IEEE, as zlib's) of a file, as an unsigned decimal string
    /// </summary>
    public class CRC32
    {
        public static string GetCRC32(string fullPath)
        {
            using (FileStream fs = File.OpenRead(fullPath))
            {
                return ((uint)new Ionic.Crc.CRC32().GetCrc32(fs)).ToString();
            }
        }
    }
}
