/*
 * Resolves where the game's files live and reads or writes them. Init sets the streaming,
 * persistent and cache roots, and it must run before anything else here. The path helpers then
 * prefer a copy under the raw cache folder and fall back to the streaming or packaged location. A
 * resource list parsed from "name,crc,size" text can be installed with SetResList, after which
 * FileInResList and FileSize answer lookups by short path. The static fields are process-wide
 * state, so every caller sees the same roots and the same list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Shell
{
    public static class FileMgr
    {
        private static string _cachePath = string.Empty;
        private static string _documentPath = string.Empty;
        private static string _streamingPath = string.Empty;

        public static void Init()
        {
            _streamingPath = Application.streamingAssetsPath;
            _cachePath = Application.persistentDataPath;
            _documentPath = Application.persistentDataPath;
            // This only logs; the cache root still becomes "/LDCache" and directory creation is
            // still attempted.
            if (string.IsNullOrEmpty(_cachePath))
                Debug.LogError("persistent data path is null");

            _cachePath = _cachePath + "/" + "LDCache";
            if (!Directory.Exists(_cachePath))
            {
                Directory.CreateDirectory(_cachePath);
            }
            // This resets the resource list to an empty dictionary, so lookups made before
            // SetResList return false or zero instead of hitting the null field.
            _resDic = new Dictionary<string, FileItem>();

            Debug.Log("cache path = " + _cachePath);
            Debug.Log("streaming path = " + _streamingPath);
            Debug.Log("document path = " + _documentPath);
        }

        public static string GetCachePath()
        {
            return _cachePath;
        }

        public static string GetCacheRawPath()
        {
            return _cachePath + "/" + "LDRaw";
        }

        public static string GetCacheTempPath()
        {
            return _cachePath + "/" + "LDTemp";
        }

        public static string GetDocumentPath()
        {
            return _documentPath;
        }

        public static string GetStreamingPath()
        {
            return _streamingPath;
        }

        static Dictionary<string, FileItem> _resDic;

        /// <summary>
        /// Each line is split on commas, and only lines with exactly three fields are kept; others,
        /// including blank lines, are skipped. Only the file name is trimmed, so the crc keeps any
        /// surrounding spaces. uint.Parse throws on a non-numeric or negative size, which aborts
        /// the whole parse. For "ui/a.png, ab ,1024" the key is "ui/a.png", the crc is " ab " and
        /// the size is 1024. A repeated name overwrites the earlier entry.
        /// </summary>
        public static Dictionary<string, FileItem> ParseResList(string content)
        {
            var dic = new Dictionary<string, FileItem>();
            using (StringReader sr = new StringReader(content))
            {
                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    string[] lst = line.Split(',');
                    if (lst.Length == 3)
                    {
                        string file = lst[0];
                        string crc = lst[1];
                        uint size = uint.Parse(lst[2]);
                        file = file.Trim();
                        FileItem ri = new FileItem();
                        ri.size = size;
                        ri.crc = crc;
                        ri.shortFile = file;
                        dic[file] = ri;
                    }
                }
            }

            return dic;
        }

        /// <summary>
        /// The shared list is replaced by reference, so later changes to the passed dictionary show
        /// through.
        /// </summary>
        public static void SetResList(Dictionary<string, FileItem> resDic)
        {
            _resDic = resDic;
        }

        public static bool FileInResList(string shortPath)
        {
            return _resDic.ContainsKey(shortPath);
        }

        public static bool FileExists(string fullPath)
        {
            return File.Exists(fullPath);
        }

        public static string[] ReadAllLines(string fullPath)
        {
            return File.ReadAllLines(fullPath);
        }

        public static byte[] ReadAllBytes(string fullPath)
        {
            return File.ReadAllBytes(fullPath);
        }

        public static string ReadAllText(string fullPath)
        {
            return File.ReadAllText(fullPath);
        }

        /// <summary>
        /// Missing parent folders are created first, then any existing file is overwritten.
        /// Encoding.UTF8 with StreamWriter writes a byte order mark at the start.
        /// </summary>
        public static void SaveToFile(string fullPath, string content)
        {
            string dir = Path.GetDirectoryName(fullPath);
            Directory.CreateDirectory(dir);
            StreamWriter sw = new StreamWriter(fullPath, false, System.Text.Encoding.UTF8);
            sw.Write(content);
            sw.Close();
        }

        public static bool DirectoryExists(string fullPath)
        {
            return Directory.Exists(fullPath);
        }

        public static void CreateDirectory(string fullPath)
        {
            Directory.CreateDirectory(fullPath);
        }

        /// <summary>
        /// Returns 0 both for files absent from the list and for listed files whose size is 0.
        /// </summary>
        public static uint FileSize(string shortPath)
        {
            FileItem item;
            if (_resDic.TryGetValue(shortPath, out item))
            {
                return item.size;
            }

            return 0;
        }

        /// <summary>
        /// A downloaded copy under LDRaw wins. Otherwise the streaming-assets path is returned
        /// without checking that it exists.
        /// </summary>
        public static string GetFullPath(string shortPath)
        {
            string fullPath = GetCacheRawPath() + "/" + shortPath;
            if (File.Exists(fullPath))
            {
                return fullPath;
            }

            return _streamingPath + "/" + shortPath;
        }

        public static string GetWWWPath(string shortPath)
        {
            string fullPath = GetCacheRawPath() + "/" + shortPath;
            if (File.Exists(fullPath))
            {
                return "file:///" + fullPath;
            }
            else
            {
                return _streamingPath + "/" + shortPath;
            }
            
        }

        public static string GetWWWApkPath(string shortPath)
        {
            return _streamingPath + "/" + shortPath;
        }

        /// <summary>
        /// Bundles are looked up under LDRaw/AB first. If absent, the path points inside the
        /// packaged assets using the "!assets" form built on Application.dataPath, with no
        /// existence check.
        /// </summary>
        public static string GetABPath(string shortPath)
        {
            string fullPath = GetCacheRawPath() + "/AB/" + shortPath;
            if (!File.Exists(fullPath))
            {
                //apk内
                fullPath = Application.dataPath + "!assets/AB/" + shortPath;
            }
            return fullPath;
        }
    }
}
