// Replacement for the QuickLZ compressor: a small LZ77 of its own that round-trips; its output is
// not byte-compatible with QuickLZ. Layout: original length (4 bytes, little endian), then groups
// of a flag byte and 8 items; a set bit is a match (offset 2 bytes, length - 3 in 1 byte), a clear
// bit a literal byte.
using System;
using System.IO;

public static class QuickLZ
{
    public static byte[] compress(byte[] src, int offset, int length, int level)
    {
        MemoryStream ms = new MemoryStream();
        ms.Write(BitConverter.GetBytes(length), 0, 4);
        int[] last = new int[1 << 16];
        for (int i = 0; i < last.Length; i++)
            last[i] = -1;
        byte[] group = new byte[1 + 8 * 3];
        int n = 0, items = 0, pos = 0;
        while (pos < length)
        {
            int p = offset + pos, len = 0, dist = 0;
            if (pos + 3 <= length)
            {
                int h = (int)((src[p] * 2654435761u + src[p + 1] * 40503u + src[p + 2]) >> 16 & 0xFFFF);
                int cand = last[h];
                last[h] = p;
                if (cand >= 0 && p - cand <= 0xFFFF)
                {
                    while (len < 258 && pos + len < length && src[cand + len] == src[p + len])
                        len++;
                    dist = p - cand;
                }
            }
            if (n == 0)
                n = 1;
            if (len >= 3)
            {
                group[0] |= (byte)(1 << items);
                group[n++] = (byte)(dist >> 8);
                group[n++] = (byte)dist;
                group[n++] = (byte)(len - 3);
                pos += len;
            }
            else
            {
                group[n++] = src[p];
                pos++;
            }
            if (++items == 8)
            {
                ms.Write(group, 0, n);
                Array.Clear(group, 0, group.Length);
                n = items = 0;
            }
        }
        ms.Write(group, 0, n);
        return ms.ToArray();
    }

    public static byte[] decompress(byte[] src, int offset, int length)
    {
        byte[] dst = new byte[BitConverter.ToInt32(src, offset)];
        int p = offset + 4, end = offset + length, o = 0;
        while (o < dst.Length && p < end)
        {
            byte flags = src[p++];
            for (int i = 0; i < 8 && o < dst.Length; i++)
            {
                if ((flags & (1 << i)) != 0)
                {
                    int dist = src[p] << 8 | src[p + 1], len = src[p + 2] + 3;
                    p += 3;
                    for (int k = 0; k < len; k++, o++)
                        dst[o] = dst[o - dist];
                }
                else
                {
                    dst[o++] = src[p++];
                }
            }
        }
        return dst;
    }
}
