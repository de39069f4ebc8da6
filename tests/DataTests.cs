/*
 * Unit tests for the persisted key-value store, the resource list and path lookup, the JSON
 * wrapper, the binary buffer with its checksums and compression, and the elapsed-time ruler. Tests
 * that touch files call Host.Reset and then FileMgr.Init first, so each one works in fresh temp
 * folders. The assembly attribute in Host turns off parallel runs, because the classes under test
 * are reached through static members.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Shell;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void ShellDataPersistsAcrossLoad()
    {
        // Reset gives new apk and save folders, so values from earlier tests can't leak in;
        // FileMgr.Init comes before ShellData.Load in every file test here.
        Host.Reset();
        FileMgr.Init();
        ShellData.Load();
        ShellData.SetInt("clientIdx", 1);
        ShellData.SetStr("UDID", "abc");
        // A second Load rereads the saved file, and the values set above are expected to survive
        // it.
        ShellData.Load();
        Assert.Equal(1, ShellData.GetInt("clientIdx", -1));
        Assert.Equal("abc", ShellData.GetStr("UDID"));
        // An absent key gives the caller's default.
        Assert.Equal(-1, ShellData.GetInt("missing", -1));
    }

    [Fact]
    public void ShellDataLineRules()
    {
        Host.Reset();
        FileMgr.Init();
        // Lines are key|value; the three-field line in the middle is expected to be skipped
        // entirely.
        File.WriteAllText(FileMgr.GetDocumentPath() + "/ShellData.txt", "a|1\nbad|x|y\nb|text\n");
        ShellData.Load();
        Assert.Equal(1, ShellData.GetInt("a", 5));
        Assert.Equal("def", ShellData.GetStr("bad", "def"));
        // A value that isn't a number reads as 0 through GetInt, not as the default 5.
        Assert.Equal(0, ShellData.GetInt("b", 5));
    }

    [Fact]
    public void FileMgrParsesResListAndPrefersRawCache()
    {
        Host.Reset();
        FileMgr.Init();
        // Lines are name,crc,size. "not a line" is dropped, the spaces around AB/sd are trimmed,
        // and 4000000000 is above int.MaxValue but fits the uint size, so two entries remain.
        Dictionary<string, FileItem> dic = FileMgr.ParseResList("Cfg/cfg1.bin,123,45\nnot a line\n AB/sd ,9,4000000000\n");
        Assert.Equal(2, dic.Count);
        Assert.Equal("123", dic["Cfg/cfg1.bin"].crc);
        Assert.Equal(4000000000u, dic["AB/sd"].size);
        FileMgr.SetResList(dic);
        Assert.True(FileMgr.FileInResList("AB/sd"));
        Assert.Equal(45u, FileMgr.FileSize("Cfg/cfg1.bin"));
        // A name missing from the list has size 0.
        Assert.Equal(0u, FileMgr.FileSize("Cfg/none.bin"));

        // With no cached copy yet, lookups point into streaming assets, and asset bundles go under
        // dataPath + "!assets/AB/".
        Assert.Equal(Application.streamingAssetsPath + "/Cfg/cfg1.bin", FileMgr.GetFullPath("Cfg/cfg1.bin"));
        Assert.Equal(Application.streamingAssetsPath + "/Cfg/cfg1.bin", FileMgr.GetWWWPath("Cfg/cfg1.bin"));
        Assert.Equal(Application.dataPath + "!assets/AB/sd", FileMgr.GetABPath("sd"));
        FileMgr.SaveToFile(FileMgr.GetCacheRawPath() + "/Cfg/cfg1.bin", "x");
        FileMgr.SaveToFile(FileMgr.GetCacheRawPath() + "/AB/sd", "x");
        Assert.Equal(FileMgr.GetCacheRawPath() + "/Cfg/cfg1.bin", FileMgr.GetFullPath("Cfg/cfg1.bin"));
        Assert.Equal("file:///" + FileMgr.GetCacheRawPath() + "/Cfg/cfg1.bin", FileMgr.GetWWWPath("Cfg/cfg1.bin"));
        Assert.Equal(FileMgr.GetCacheRawPath() + "/AB/sd", FileMgr.GetABPath("sd"));
        // GetWWWApkPath ignores the cache and keeps the packaged path.
        Assert.Equal(Application.streamingAssetsPath + "/Cfg/cfg1.bin", FileMgr.GetWWWApkPath("Cfg/cfg1.bin"));
    }

    [Fact]
    public void JsonGetsWithDefaultsAndConversions()
    {
        Json j = new Json();
        // Text before the first brace is accepted. i is a number, s a numeric string, f a
        // fraction, t a non-numeric string and l a value beyond int range.
        Assert.True(j.Init("garbage{\"i\":3,\"s\":\"7\",\"f\":2.5,\"t\":\"x\",\"l\":5000000000}"));
        Assert.Equal(3, j.GetInt("i"));
        Assert.Equal(7, j.GetInt("s"));
        // 2.5 is truncated to 2.
        Assert.Equal(2, j.GetInt("f"));
        Assert.Equal(9, j.GetInt("t", 9));
        Assert.Equal(9, j.GetInt("none", 9));
        Assert.Equal("3", j.GetStr("i"));
        // GetStr returns the number's text, and 5000000000 stays whole even though it doesn't fit
        // an int.
        Assert.Equal("5000000000", j.GetStr("l"));
        Assert.Equal("d", j.GetStr("none", "d"));
        Assert.Equal(2.5f, j.GetFloat("f"));
        Assert.Equal(7f, j.GetFloat("s"));
        Assert.Equal(1.5f, j.GetFloat("t", 1.5f));
        // Unbalanced JSON makes Init report failure.
        Assert.False(j.Init("{bad"));

        Json k = new Json();
        k.SetStr("cmd", "unityOK");
        k.SetInt("n", 2);
        k.SetFloat("f", 0.5f);
        // Dump keeps keys in insertion order and writes 0.5f as 0.5.
        Assert.Equal("{\"cmd\":\"unityOK\",\"n\":2,\"f\":0.5}", k.Dump());
        Assert.True(k.Contains("n"));
    }

    [Fact]
    public void ByteArrayWritesAndReadsEveryType()
    {
        ByteArray ba = new ByteArray();
        // A 2-byte start buffer must grow to hold all the writes below.
        ba.AllocBuffer(2);
        ba.WriteUByte(250);
        ba.WriteSByte(-3);
        ba.WriteUShort(65000);
        ba.WriteShort(-2);
        ba.WriteUInt(4000000000);
        ba.WriteInt(-70000);
        ba.WriteULong(18000000000000000000);
        ba.WriteLong(-5);
        // é takes more than one byte in UTF-8, so this checks that the stored length and the text
        // agree across the round trip.
        ba.WriteStr("héllo");
        ba.WriteLongStr("long");
        ba.WriteBytes(new byte[] { 1, 2 });
        ba.idx = 0;
        Assert.Equal(250, ba.ReadUByte());
        Assert.Equal(-3, ba.ReadSByte());
        Assert.Equal(65000, ba.ReadUShort());
        Assert.Equal(-2, ba.ReadShort());
        Assert.Equal(4000000000, ba.ReadUInt());
        Assert.Equal(-70000, ba.ReadInt());
        Assert.Equal(18000000000000000000, ba.ReadULong());
        Assert.Equal(-5, ba.ReadLong());
        Assert.Equal("héllo", ba.ReadStr());
        Assert.Equal("long", ba.ReadLongStr());
        // WriteBytes adds no length prefix, so the next read gets the first raw byte, 1.
        Assert.Equal(1, ba.ReadUByte());
    }

    [Fact]
    public void CloneToFitAppendsCrc16AndFilesGetZlibsCrc32()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "123456789");
        // 3421780262 is 0xCBF43926, the standard CRC-32 check value for the ASCII text 123456789.
        Assert.Equal("3421780262", CRC32.GetCRC32(file));

        ByteArray ba = new ByteArray();
        ba.AllocBuffer(64);
        ba.WriteBytes(Encoding.ASCII.GetBytes("123456789"));
        ByteArray fit = ba.CloneToFit();
        // CloneToFit trims the 64-byte buffer to the 9 written bytes and adds 2 for a CRC-16,
        // giving 11.
        Assert.Equal(11, fit.GetBufferLength());
        fit.idx = 9;
        // 0x29B1 is the CRC-16/CCITT-FALSE check value for 123456789, read back from bytes 9 and
        // 10.
        Assert.Equal(0x29B1, fit.ReadUShort());
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void BodyCompressRoundTrips(byte type)
    {
        // Repetitive text, so that compression is sure to shrink it.
        string body = "body body body body body body body body 0123456789";
        ByteArray ba = new ByteArray();
        ba.AllocBuffer(4);
        // The header written here is 3 bytes, a type byte of 0 and the ushort 7, which is the 3
        // passed to CompressBody and DecompressBody below.
        ba.WriteUByte(0);
        ba.WriteUShort(7);
        ba.WriteStr(body);
        // Swaps in the fitted copy, so len counts the written bytes plus the 2 CRC bytes and not
        // the spare allocation.
        ba.buffer = ba.CloneToFit().buffer;
        int len = ba.GetBufferLength();
        ba.CompressBody(type, 3);
        Assert.True(ba.idx < len);
        // The first byte now records which compression type was used.
        Assert.Equal(type, ba.buffer[0]);

        ByteArray got = new ByteArray();
        got.buffer = ba.buffer;
        got.DecompressBody(type, 3);
        // Skips the type byte, then reads the header value and the body back.
        got.idx = 1;
        Assert.Equal(7, got.ReadUShort());
        Assert.Equal(body, got.ReadStr());
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void CompressRoundTrips(byte type)
    {
        ByteArray ba = new ByteArray();
        ba.buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
        ba.Compress(type);
        // 32 repeated a's must come out shorter with either type.
        Assert.True(ba.buffer.Length < 32);
        ba.Decompress(type);
        Assert.Equal("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa", Encoding.ASCII.GetString(ba.buffer));
    }

    [Fact]
    public void TimeRulerMeasuresAndRestartsOnPrint()
    {
        Host.Reset();
        List<string> logs = new List<string>();
        // Collects the message, the first callback argument, of each log.
        Application.logMessageReceived += (c, s, t) => logs.Add(c);
        TimeRuler tr = new TimeRuler();
        Thread.Sleep(30);
        // 30 ms of sleep should show up as at least 30 elapsed ms.
        Assert.True(tr.GetElapsedMS() >= 30);
        tr.Print("took ");
        Assert.StartsWith("took ", logs[0]);
        // Print logs a message starting with the given prefix and restarts the ruler, so elapsed
        // drops back under 30 ms.
        Assert.True(tr.GetElapsedMS() < 30);
    }
}
