/*
 * Serializes and parses binary messages in a growable byte array with one shared cursor, _idx,
 * used for both writing and reading. Multi-byte numbers are big-endian, and strings carry a UTF-8
 * byte-count prefix of 2 bytes for short strings and 4 for long ones. After writing, CloneToFit
 * appends a CRC16 and trims a copy to the written length, and the body after a header can then be
 * compressed. Received data is assigned to buffer, decompressed if needed, and read back through
 * the same cursor.
 */
using System;
using System.Text;
using UnityEngine;
using Ionic.Zlib;

namespace Shell
{
    public class ByteArray
    {
        /// <summary>
        /// Backing array; it can be longer than the data, because WriteUByte grows it by doubling.
        /// </summary>
        private byte[] _buffer;

        /// <summary>
        /// Cursor marking the next byte to write or read. Writing and reading share it, so reading
        /// back what was written needs idx reset to 0 first.
        /// </summary>
        private int _idx = 0;

        /// <summary>
        /// Shared by every instance for Print and cleared at the start of each call.
        /// </summary>
        private static StringBuilder _sb = new StringBuilder();

        public ByteArray()
        {
        }

        /// <summary>
        /// Replaces the array without touching idx, so a buffer assigned after writes keeps the old
        /// cursor.
        /// </summary>
        public byte[] buffer
        {
            get { return _buffer; }
            set
            {
                _buffer = value;
            }
        }

        /// <summary>
        /// Creates a zero-filled array of the given size; idx is left unchanged.
        /// </summary>
        public void AllocBuffer(int size)
        {
            _buffer = new byte[size];
        }

        /// <summary>
        /// Buffer的长度，与数据长度无关
        /// </summary>
        public Int32 GetBufferLength()
        {
            return _buffer.Length;
        }
        /// <summary>
        /// Computes a CRC16 over bytes 0 to idx-1, appends it big-endian to this buffer, then
        /// copies exactly idx bytes into a new instance whose cursor is 0. This instance keeps the
        /// CRC and an idx advanced by 2. Example: 10 bytes written gives a 12-byte clone whose last
        /// two bytes are the checksum of the first ten.
        /// </summary>
        public ByteArray CloneToFit()
        {
            ushort crc16 = CRC16.GetCRC16(_buffer, 0, _idx);
            WriteUShort(crc16);
            byte[] bt = new byte[_idx];
            Array.Copy(_buffer, bt, _idx);

            ByteArray ba = new ByteArray();
            ba.buffer = bt;
            return ba;
        }

        public int idx
        {
            get
            {
                return _idx;
            }
            set
            {
                _idx = value;
            }
        }

        /// <summary>
        /// Doubles the capacity; a full 4-byte array becomes 8 bytes with the first 4 copied over.
        /// Only single-byte writes use this, when the cursor reaches the end.
        /// </summary>
        private void Resize()
        {
            byte[] bn = new byte[_buffer.Length * 2];
            _buffer.CopyTo(bn, 0);
            _buffer = bn;
        }

        /// <summary>
        /// Grows to exactly idx + len when that many bytes would not fit, so the bulk writes below
        /// can copy in one step.
        /// </summary>
        private void CheckEnough(int len)
        {
            if (_idx + len > _buffer.Length)
            {
                byte[] bn = new byte[_idx + len];
                _buffer.CopyTo(bn, 0);
                _buffer = bn;
            }
        }

        /// <summary>
        /// Every numeric write goes through here, so all of them grow the buffer as needed.
        /// </summary>
        public void WriteUByte(byte v)
        {
            if (_idx >= _buffer.Length)
            {
                Resize();
            }
            _buffer[_idx++] = v;
        }

        public void WriteSByte(sbyte v)
        {
            WriteUByte((byte)v);
        }

        /// <summary>
        /// Big-endian: 0x1234 is written as 0x12 then 0x34. WriteShort uses the same layout, with
        /// the sign carried in the top bit.
        /// </summary>
        public void WriteUShort(ushort v)
        {
            WriteUByte((byte)(v >> 8));
            WriteUByte((byte)(v & 0xff));
        }

        public void WriteShort(short v)
        {
            WriteUByte((byte)(v >> 8));
            WriteUByte((byte)(v & 0xff));
        }

        /// <summary>
        /// Four bytes, most significant first: 0x01020304 is written as 01 02 03 04. Masking with
        /// 0xffff before the last two shifts selects the same bytes a plain shift would.
        /// </summary>
        public void WriteUInt(UInt32 v)
        {
            WriteUByte((byte)(v >> 24));
            WriteUByte((byte)((v >> 16) & 0xff));
            WriteUByte((byte)((v & 0xffff) >> 8));
            WriteUByte((byte)((v & 0xffff) & 0xff));
        }

        public void WriteInt(Int32 v)
        {
            WriteUByte((byte)(v >> 24));
            WriteUByte((byte)((v >> 16) & 0xff));
            WriteUByte((byte)((v & 0xffff) >> 8));
            WriteUByte((byte)((v & 0xffff) & 0xff));
        }

        /// <summary>
        /// Eight bytes, most significant first, the layout ReadULong and ReadLong expect.
        /// </summary>
        public void WriteULong(UInt64 v)
        {
            WriteUByte((byte)(v >> 56));
            WriteUByte((byte)((v >> 48) & 0xff));
            WriteUByte((byte)((v >> 40) & 0xff));
            WriteUByte((byte)((v >> 32) & 0xff));
            WriteUByte((byte)((v >> 24) & 0xff));
            WriteUByte((byte)((v >> 16) & 0xff));
            WriteUByte((byte)((v & 0xffff) >> 8));
            WriteUByte((byte)((v & 0xffff) & 0xff));
        }

        public void WriteLong(Int64 v)
        {
            WriteUByte((byte)(v >> 56));
            WriteUByte((byte)((v >> 48) & 0xff));
            WriteUByte((byte)((v >> 40) & 0xff));
            WriteUByte((byte)((v >> 32) & 0xff));
            WriteUByte((byte)((v >> 24) & 0xff));
            WriteUByte((byte)((v >> 16) & 0xff));
            WriteUByte((byte)((v & 0xffff) >> 8));
            WriteUByte((byte)((v & 0xffff) & 0xff));
        }

        /// <summary>
        /// The prefix is the UTF-8 byte count, not the character count: "é" writes 00 02 followed
        /// by two bytes. CheckEnough reserves prefix and text together, so the CopyTo after the
        /// prefix fits.
        /// </summary>
        public void WriteStr(String v)
        {
            byte[] bt = Encoding.UTF8.GetBytes(v);
            CheckEnough(bt.Length + 2);
            WriteUShort((ushort)bt.Length);
            bt.CopyTo(_buffer, _idx);
            _idx += bt.Length;
        }
        /// <summary>
        /// Same as WriteStr but with a 4-byte signed length prefix, matching ReadLongStr.
        /// </summary>
        public void WriteLongStr(String v)
        {
            byte[] bt = Encoding.UTF8.GetBytes(v);
            CheckEnough(bt.Length + 4);
            WriteInt(bt.Length);
            bt.CopyTo(_buffer, _idx);
            _idx += bt.Length;
        }
        public void WriteBytes(byte[] v)
        {
            CheckEnough(v.Length);
            v.CopyTo(_buffer, _idx);
            _idx += v.Length;
        }

        /// <summary>
        /// Reads have no bounds check of their own; past the end of the array the access throws
        /// IndexOutOfRangeException.
        /// </summary>
        public byte ReadUByte()
        {
            return _buffer[_idx++];
        }

        public sbyte ReadSByte()
        {
            return (sbyte)_buffer[_idx++];
        }

        /// <summary>
        /// Reads two bytes big-endian: 0x12 then 0x34 gives 0x1234.
        /// </summary>
        public UInt16 ReadUShort()
        {
            UInt16 v = (UInt16)(_buffer[_idx + 1] & 0xff | (_buffer[_idx] & 0xff) << 8); 
            _idx += 2;
            return v;
        }

        public Int16 ReadShort()
        {
            Int16 v = (Int16)(_buffer[_idx + 1] & 0xff | (_buffer[_idx]  & 0xff) << 8); 
            _idx += 2;
            return v;
        }

        public UInt32 ReadUInt()
        {
            UInt32 v = ((UInt32)(_buffer[_idx] << 24)) + ((UInt32)(_buffer[_idx + 1] << 16)) + 
                ((UInt32)(_buffer[_idx + 2] << 8)) + _buffer[_idx + 3];

            _idx += 4;
            return v;
        }

        /// <summary>
        /// Combines four bytes big-endian; a first byte of 0x80 or more gives a negative result
        /// because it lands in the sign bit.
        /// </summary>
        public Int32 ReadInt()
        {
            Int32 v = _buffer[_idx] << 24 | _buffer[_idx + 1] << 16 | _buffer[_idx + 2] << 8 | _buffer[_idx + 3];
            _idx += 4;
            return v;
        }
        /// <summary>
        /// Reads the high 32 bits, then the low 32 bits: high 1 and low 2 give 2 + 1 * 2^32 =
        /// 4294967298.
        /// </summary>
        public UInt64 ReadULong()
        {
            UInt32 a = ReadUInt();
            UInt32 b = ReadUInt();
            return b + (ulong)a * 0x100000000;
        }
        public Int64 ReadLong()
        {
            UInt32 a = ReadUInt();
            UInt32 b = ReadUInt();
            return b + (long)a * 0x100000000;
        }
        /// <summary>
        /// Reads the 2-byte length written by WriteStr, decodes that many bytes as UTF-8 at the
        /// cursor, then skips past them.
        /// </summary>
        public String ReadStr()
        {
            ushort len = ReadUShort();
            var v = Encoding.UTF8.GetString(_buffer, _idx, len);
            _idx += len;
            return v;
        }
        public String ReadLongStr()
        {
            int len = ReadInt();
            var v = Encoding.UTF8.GetString(_buffer, _idx, len);
            _idx += len;
            return v;
        }

        /// <summary>
        /// Logs a hex dump from the start of the buffer, regardless of idx. A printLen of 0 means
        /// the whole buffer; a maxLen of 0 or one larger than the buffer means the buffer length;
        /// printLen is then capped by maxLen. Example: a 40-byte buffer with Print("x", 0, 20) logs
        /// "x len=20," and 20 bytes, with a line break after the 16th.
        /// </summary>
        public void Print(string pre, int printLen, int maxLen)
        {
            if (printLen == 0)
            {
                printLen = _buffer.Length;
            }
            if (maxLen == 0 || maxLen > _buffer.Length )
            {
                maxLen = _buffer.Length;
            }
            if( printLen > maxLen)
            {
                printLen = maxLen;
            }
            _sb.Length = 0;
            _sb.AppendFormat(pre + " len={0},", maxLen);
            for (int i = 0; i < printLen; ++i )
            {
                _sb.Append(_buffer[i].ToString("X2") + " ");
                if ((i + 1) % 16 == 0)
                {
                    _sb.AppendLine();
                }
            }
            Debug.Log(_sb.ToString());
        }

        /// <summary>
        /// Writes type at byte 0, overwriting the first header byte, then compresses everything
        /// from headLen to the end of the array. The array must therefore hold only data, as it
        /// does after CloneToFit. The result is the header plus the compressed body, with idx at
        /// its end. Type 1 selects Zlib; any other value selects QuickLZ at level 1.
        /// </summary>
        public void CompressBody(byte type, int headLen)
        {

            _idx = 0;
            WriteUByte(type);
            byte[] compressedBody;
            if (type == 1)
            {
                compressedBody = Zlib.Compress(_buffer, headLen, _buffer.Length - headLen);
            }
            else
            {
                compressedBody = QuickLZ.compress(_buffer, headLen, _buffer.Length - headLen, 1);
            }

            byte[] bt = new byte[headLen + compressedBody.Length];

            Array.Copy(_buffer, bt, headLen);
            compressedBody.CopyTo(bt, headLen);
            _idx = headLen + compressedBody.Length;
            _buffer = bt;
        }
        /// <summary>
        /// Inflates the bytes after headLen, using Zlib for type 1 and QuickLZ otherwise. If header
        /// plus body fits, the body is copied in place and the array keeps its old length;
        /// otherwise a new array of exactly that size is made. idx is not changed.
        /// </summary>
        public void DecompressBody(byte type, int headLen)
        {
            byte[] body;
            if (type == 1)
            {
                body = Zlib.Decompress(_buffer, headLen, _buffer.Length - headLen);
            }
            else
            {
                body = QuickLZ.decompress(_buffer, headLen, _buffer.Length - headLen);
            }
            if (headLen + body.Length <= _buffer.Length)
            {
                body.CopyTo(_buffer, headLen);
            }
            else
            {
                byte[] bt = new byte[headLen + body.Length];
                Array.Copy(_buffer, bt, headLen);
                body.CopyTo(bt, headLen);
                _buffer = bt;
            }
        }

        /// <summary>
        /// Replaces the whole array with its compressed form: type 1 is Zlib, 2 is QuickLZ, and any
        /// other value leaves the array as it is. idx is not changed.
        /// </summary>
        public void Compress(byte type)
        {
            if (type == 1)
            {
                _buffer = Zlib.Compress(_buffer, 0, -1);
            }
            else if (type == 2)
            {
                _buffer = QuickLZ.compress(_buffer, 0, _buffer.Length, 1);
            }
        }
        public void Decompress(byte type)
        {
            if (type == 1)
            {
                _buffer = Zlib.Decompress(_buffer, 0, -1);
            }
            else if (type == 2)
            {
                _buffer = QuickLZ.decompress(_buffer, 0, _buffer.Length);
            }
        }
    }
}
