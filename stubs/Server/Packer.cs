// Stand-in for the game's packing tool: builds the shipped package (apk/assets) and the newer
// server version (cvm + cdn) from the plain sources in stubs/Game.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Ionic.Zlib;

namespace Server
{
    public static class Packer
    {
        // Fixed entry time, so that a bundle with the same files always has the same crc.
        static readonly DateTimeOffset s_entryTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public static void Pack(string gameDir, string dllPath, string outDir)
        {
            string apkDir = Path.Combine(outDir, "apk");
            string serverDir = Path.Combine(outDir, "server");
            if (Directory.Exists(apkDir))
            {
                Directory.Delete(apkDir, true);
            }
            if (Directory.Exists(serverDir))
            {
                Directory.Delete(serverDir, true);
            }

            // The shipped version.
            PackVersion(new string[] { gameDir }, dllPath, Path.Combine(apkDir, "assets"));

            // The newer version: packed into cvm/0, then every listed file moves to cdn/0 under
            // its name with the crc (a/b.png with crc 1234 gives a/b_1234.png, a/b gives a/b_1234).
            string cvmDir = Path.Combine(serverDir, "cvm", "0");
            string cdnDir = Path.Combine(serverDir, "cdn", "0");
            PackVersion(new string[] { gameDir, Path.Combine(gameDir, "server") }, dllPath, cvmDir);
            foreach (string line in File.ReadAllLines(Path.Combine(cvmDir, "ResList.txt")))
            {
                string[] parts = line.Split(',');
                string path = parts[0];
                string crc = parts[1];
                int dot = path.LastIndexOf('.');
                string name = dot > 0 ? path.Substring(0, dot) + "_" + crc + path.Substring(dot) : path + "_" + crc;
                string dest = Path.Combine(cdnDir, name);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Move(Path.Combine(cvmDir, path), dest);
            }
            Directory.Delete(Path.Combine(cvmDir, "Cfg"), true);
            Directory.Delete(Path.Combine(cvmDir, "AB"), true);
        }

        /// <summary>
        /// Packs one version into destDir. The files of the source folders are taken in order, a
        /// later folder's file replacing an earlier one of the same relative path; a "server"
        /// folder inside a source folder is not part of it.
        /// </summary>
        static void PackVersion(string[] sourceDirs, string dllPath, string destDir)
        {
            SortedDictionary<string, string> files = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (string sourceDir in sourceDirs)
            {
                if (!Directory.Exists(sourceDir))
                {
                    continue;
                }
                foreach (string full in Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(sourceDir, full).Replace('\\', '/');
                    if (!rel.StartsWith("server/"))
                    {
                        files[rel] = full;
                    }
                }
            }

            Directory.CreateDirectory(Path.Combine(destDir, "Cfg"));
            Directory.CreateDirectory(Path.Combine(destDir, "AB"));
            List<string> written = new List<string>();

            File.WriteAllBytes(Path.Combine(destDir, "Cfg", "cfg0.bin"), Zlib.Compress(File.ReadAllBytes(dllPath), 0, -1));
            written.Add("Cfg/cfg0.bin");

            // Bundles: AB/<bundle>/assets/... gives the bundle <bundle> with the entry assets/...
            SortedDictionary<string, SortedDictionary<string, string>> bundles = new SortedDictionary<string, SortedDictionary<string, string>>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> kv in files)
            {
                string rel = kv.Key;
                if (rel.StartsWith("Cfg/cfg") && rel.EndsWith(".json"))
                {
                    string bin = rel.Substring(0, rel.Length - ".json".Length) + ".bin";
                    byte[] json = Encoding.UTF8.GetBytes(File.ReadAllText(kv.Value));
                    File.WriteAllBytes(Path.Combine(destDir, bin), Zlib.Compress(json, 0, -1));
                    written.Add(bin);
                }
                else if (rel.StartsWith("AB/") && rel.IndexOf("/assets/") > 0)
                {
                    int idx = rel.IndexOf("/assets/");
                    string bundle = rel.Substring("AB/".Length, idx - "AB/".Length);
                    if (!bundles.ContainsKey(bundle))
                    {
                        bundles[bundle] = new SortedDictionary<string, string>(StringComparer.Ordinal);
                    }
                    bundles[bundle][rel.Substring(idx + 1).ToLower()] = kv.Value;
                }
                else if (rel == "BigConfig.txt")
                {
                    File.Copy(kv.Value, Path.Combine(destDir, "BigConfig.txt"));
                }
            }

            foreach (KeyValuePair<string, SortedDictionary<string, string>> bundle in bundles)
            {
                string path = Path.Combine(destDir, "AB", bundle.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
                {
                    foreach (KeyValuePair<string, string> entry in bundle.Value)
                    {
                        ZipArchiveEntry e = zip.CreateEntry(entry.Key);
                        e.LastWriteTime = s_entryTime;
                        using (Stream s = e.Open())
                        {
                            byte[] data = File.ReadAllBytes(entry.Value);
                            s.Write(data, 0, data.Length);
                        }
                    }
                }
                written.Add("AB/" + bundle.Key);
            }

            using (ZipArchive zip = ZipFile.Open(Path.Combine(destDir, "AB", "AB"), ZipArchiveMode.Create))
            {
                ZipArchiveEntry e = zip.CreateEntry("AssetBundleManifest");
                e.LastWriteTime = s_entryTime;
                using (StreamWriter w = new StreamWriter(e.Open(), new UTF8Encoding(false)))
                {
                    foreach (string name in bundles.Keys)
                    {
                        w.Write(name + "\n");
                    }
                }
            }
            written.Add("AB/AB");

            StringBuilder resList = new StringBuilder();
            written.Sort(StringComparer.Ordinal);
            foreach (string rel in written)
            {
                string full = Path.Combine(destDir, rel);
                resList.Append(rel + "," + Shell.CRC32.GetCRC32(full) + "," + new FileInfo(full).Length + "\n");
            }
            string resListPath = Path.Combine(destDir, "ResList.txt");
            File.WriteAllText(resListPath, resList.ToString());

            string bigConfigPath = Path.Combine(destDir, "BigConfig.txt");
            string crcBigConfig = File.Exists(bigConfigPath) ? Shell.CRC32.GetCRC32(bigConfigPath) : string.Empty;
            string smallConfig = "{\"crcBigConfig\":\"" + crcBigConfig + "\",\"crcResList\":\"" + Shell.CRC32.GetCRC32(resListPath) + "\"}";
            File.WriteAllText(Path.Combine(destDir, "SmallConfig.txt"), smallConfig);
        }
    }
}
