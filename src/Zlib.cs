using System.IO;

namespace Ionic.Zlib
{
    /// <summary>
    /// zlib (RFC 1950) over DotNetZip; length -1 means to the end of buf
    /// </summary>
    public class Zlib
    {
        public static byte[] Compress(byte[] buf, int offset, int length)
        {
            if (length < 0)
            {
                length = buf.Length - offset;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZlibStream zs = new ZlibStream(ms, CompressionMode.Compress, true))
                {
                    zs.Write(buf, offset, length);
                }
                return ms.ToArray();
            }
        }

        public static byte[] Decompress(byte[] buf, int offset, int length)
        {
            if (length < 0)
            {
                length = buf.Length - offset;
            }
            using (MemoryStream src = new MemoryStream(buf, offset, length))
            using (ZlibStream zs = new ZlibStream(src, CompressionMode.Decompress))
            using (MemoryStream ms = new MemoryStream())
            {
                zs.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
